/*
 * Builds ladder language models by running two visitor passes over the same input. An
 * implementation snippet provider runs first and a declaration snippet provider second, both
 * sharing the caller's parameters and identification model. Their Results, plus the implementation
 * provider's Expression, are packaged into a LadderLanguageModel. Four overloads accept a data
 * model, a network, an element or a sequence. The element and sequence overloads seed the
 * implementation provider with an input expression before visiting. Two more methods run a single
 * pass over a data model and return only that pass's Result.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
    [TypeGuid("{B2ADA39C-C437-457F-92A7-164B06D95C54}")]
    public class LanguageModelService : ILanguageModelService
    {
        /// <summary>
        /// Each provider is a fresh instance, so no state carries between the two passes except
        /// what they share through the parameters and identification model.
        /// </summary>
        public ILadderLanguageModel GetLanguageModel(LadderDataModel ladderDataModel, IIdentificationModel identificationModel, LanguageModelServiceParams parameters)
        {
            var visitor = LadderServices.Visitor;
            var implementationSnippetProvider = new ImplementationSnippetProvider(parameters, identificationModel, visitor);
            visitor.AcceptVisitor(implementationSnippetProvider, ladderDataModel);
            var declarationSnippetProvider = new DeclarationSnippetProvider(parameters, identificationModel, visitor);
            visitor.AcceptVisitor(declarationSnippetProvider, ladderDataModel);
            // Arguments go implementation, declaration, expression, matching the constructor order
            // rather than the property order. The expression comes from the implementation pass
            // only.
            return new LadderLanguageModel(implementationSnippetProvider.Result, declarationSnippetProvider.Result, implementationSnippetProvider.Expression);
        }

        public ILadderLanguageModel GetLanguageModel(Network network, IIdentificationModel identificationModel, LanguageModelServiceParams parameters)
        {
            var visitor = LadderServices.Visitor;
            var implementationSnippetProvider = new ImplementationSnippetProvider(parameters, identificationModel, visitor);
            visitor.AcceptVisitor(implementationSnippetProvider, network);
            var declarationSnippetProvider = new DeclarationSnippetProvider(parameters, identificationModel, visitor);
            visitor.AcceptVisitor(declarationSnippetProvider, network);
            return new LadderLanguageModel(implementationSnippetProvider.Result, declarationSnippetProvider.Result, implementationSnippetProvider.Expression);
        }

        /// <summary>
        /// Unlike the data model and network overloads, this one takes an input expression.
        /// </summary>
        public ILadderLanguageModel GetLanguageModel(ILadderElement element, IIdentificationModel identificationModel, IExpression inputExpression, LanguageModelServiceParams parameters)
        {
            var visitor = LadderServices.Visitor;
            var implementationSnippetProvider = new ImplementationSnippetProvider(parameters, identificationModel, visitor);
            // The expression is set before the visit so the provider holds it when traversal
            // starts. The Expression read afterwards is the provider's value after visiting, not
            // necessarily the input.
            implementationSnippetProvider.SetExpression(inputExpression);
            visitor.AcceptVisitor(implementationSnippetProvider, element);
            var declarationSnippetProvider = new DeclarationSnippetProvider(parameters, identificationModel, visitor);
            visitor.AcceptVisitor(declarationSnippetProvider, element);
            return new LadderLanguageModel(implementationSnippetProvider.Result, declarationSnippetProvider.Result, implementationSnippetProvider.Expression);
        }

        /// <summary>
        /// Same flow as the element overload, with the traversal starting from a sequence.
        /// </summary>
        public ILadderLanguageModel GetLanguageModel(Sequence sequence, IIdentificationModel identificationModel, IExpression inputExpression, LanguageModelServiceParams parameters)
        {
            var visitor = LadderServices.Visitor;
            var implementationSnippetProvider = new ImplementationSnippetProvider(parameters, identificationModel, visitor);
            implementationSnippetProvider.SetExpression(inputExpression);
            visitor.AcceptVisitor(implementationSnippetProvider, sequence);
            var declarationSnippetProvider = new DeclarationSnippetProvider(parameters, identificationModel, visitor);
            visitor.AcceptVisitor(declarationSnippetProvider, sequence);
            return new LadderLanguageModel(implementationSnippetProvider.Result, declarationSnippetProvider.Result, implementationSnippetProvider.Expression);
        }

        /// <summary>
        /// Runs only the declaration pass, so no expression is produced.
        /// </summary>
        public ISequenceStatement GetDeclarationLanguageModel(LadderDataModel dataModel, IIdentificationModel identificationModel, LanguageModelServiceParams parameters)
        {
            var visitor = LadderServices.Visitor;
            var declarationSnippetProvider = new DeclarationSnippetProvider(parameters, identificationModel, visitor);
            visitor.AcceptVisitor(declarationSnippetProvider, dataModel);
            return declarationSnippetProvider.Result;
        }

        /// <summary>
        /// Runs only the implementation pass and returns its statements; any expression the
        /// provider builds is discarded.
        /// </summary>
        public ISequenceStatement GetImplementationLanguageModel(LadderDataModel dataModel, IIdentificationModel identificationModel, LanguageModelServiceParams parameters)
        {
            var visitor = LadderServices.Visitor;
            var implementationSnippetProvider = new ImplementationSnippetProvider(parameters, identificationModel, visitor);
            visitor.AcceptVisitor(implementationSnippetProvider, dataModel);
            return implementationSnippetProvider.Result;
        }
    }
}
