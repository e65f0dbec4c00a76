using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Interface for the Statement service for LadderObject.
	/// </summary>
	[ReleasedInterface]
	public interface IMonitoringExpressionService {

		/// <summary>
		/// Builds the language models of the expressions of the network with OS-LinkObject.
		/// </summary>
		/// <param name="network">The network.</param>
		/// <param name="identificationModel">The identification model of the ladder editor.</param>
		/// <param name="parameters">parameters for data lookup and surface flag</param>
		Dictionary<ILadderPath, IExpression> GetExpressions(Network network, IIdentificationModel identificationModel, LanguageModelServiceParams parameters);

		/// <summary>
		/// Creates a LanguageModelServiceParams instance for monitoring data lookup
		/// </summary>
		/// <param name="locus">The requested owner.</param>
		/// <param name="languageModelParams">language model generation settings</param>
		/// <param name="ownerObjectName">The name of the object that is looked up.</param>
		/// <returns>A LanguageModelServiceParams instance</returns>
		LanguageModelServiceParams CreateMonitoringServiceParams(ILocus locus, LanguageModelParams languageModelParams, string ownerObjectName);
	}
}
