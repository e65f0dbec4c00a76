using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
    /// <summary>
    /// Provides IEC code expressions for each path of a given network.
    /// </summary>
    [TypeGuid("{F51BA5F2-BAE2-4AD6-84F3-BFB8E4B93A7A}")]
    public class MonitoringExpressionService : IMonitoringExpressionService
    {
        /// <summary>
        /// Gets the IEC expressions previously constructed for a network using the specified identification model.
        /// </summary>
        /// <param name="network">The network to analyze, obtaining the IEC expressions.</param>
        /// <param name="identificationModel">The identification model to use.</param>
        /// <param name="parameters">Additional parameters to be passed to the language model service.</param>
        /// <returns>A dictionary with a text equivalent IEC expression for each path of the specified network.</returns>
        public Dictionary<ILadderPath, IExpression> GetExpressions(Network network,
            IIdentificationModel identificationModel, LanguageModelServiceParams parameters)
        {
            // Fetched before the argument check, so the service is obtained even when parameters
            // is null.
            ILadderVisitorService ladderVisitorService = LadderServices.Visitor;
            ExceptionUtil.VerifyNotNull(parameters, nameof(parameters));

            // A copy is made so the caller's parameters are never changed; only the flag set
            // differs: the snippet provider records monitoring expressions in the quick model only.
            parameters = new LanguageModelServiceParams
            {
                Builder = parameters.Builder,
                OwnerObjectName = parameters.OwnerObjectName,
                OwnerObjectType = parameters.OwnerObjectType,
                ParentObjectIsFunctionBlock = parameters.ParentObjectIsFunctionBlock,
                Locus = parameters.Locus,
                LanguageModelParams = parameters.LanguageModelParams | LanguageModelParams.SuppressFunctionBlockInvocation | LanguageModelParams.QuickModel
            };
            // The provider gathers one expression per ladder path while the visitor walks the
            // network.
            ImplementationSnippetProvider snippetProvider = new ImplementationSnippetProvider(parameters, identificationModel, ladderVisitorService);
            // Expressions are only complete after the whole network has been visited.
            ladderVisitorService.AcceptVisitor(snippetProvider, network);

            // The returned dictionary belongs to the provider built here; each call builds a fresh
            // one.
            return snippetProvider.MonitoringExpressions;

        }

        /// <summary>
        /// Creates a suitable <see cref="LanguageModelServiceParams"/> instance for monitoring purposes.
        /// </summary>
        /// <param name="locus">The locus of the object for which language model parameters are being retrieved.</param>
        /// <param name="languageModelParams">Flags that further describe the data to retrieve.</param>
        /// <param name="ownerObjectName">The name of the object to which the network belongs, such as the program name.</param>
        /// <returns>A suitable <see cref="LanguageModelServiceParams"/> instance for monitoring purposes.</returns>
        public LanguageModelServiceParams CreateMonitoringServiceParams(ILocus locus, LanguageModelParams languageModelParams, string ownerObjectName)
        {
            // The owner name is not checked and may be null; only the locus is required.
            ExceptionUtil.VerifyNotNull(locus, nameof(locus));

            // No builder or owner type is set here; callers needing them must add them before use.
            return new LanguageModelServiceParams
            {
                OwnerObjectName = ownerObjectName,
                Locus = locus,
                LanguageModelParams = languageModelParams
            };
        }
    }
}
