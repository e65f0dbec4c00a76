using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Interface of the LanguageModel service for LadderObject.
	/// </summary>
	[ReleasedInterface]
	public interface ILanguageModelService {
		/// <summary>
		/// Builds the language model for a (complete) ladder data model.
		/// </summary>
		/// <param name="ladderDataModel">The ladder data model.</param>
		/// <param name="identificationModel">The identification model of the ladder editor.</param>
		/// <param name="parameters">Further configuration params</param>
		/// <returns>the network's language model</returns>
		ILadderLanguageModel GetLanguageModel(LadderDataModel ladderDataModel, IIdentificationModel identificationModel, LanguageModelServiceParams parameters);

		/// <summary>
		/// Builds the language model for a network (maybe filtered).
		/// </summary>
		/// <param name="network">The network.</param>
		/// <param name="identificationModel">The identification model of the ladder editor.</param>
		/// <param name="parameters">Further configuration params</param>
		/// <returns>the network's language model</returns>
		ILadderLanguageModel GetLanguageModel(Network network, IIdentificationModel identificationModel, LanguageModelServiceParams parameters);

		/// <summary>
		/// Builds the language model for an element in a sequence.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="identificationModel">The identification model of the ladder editor.</param>
		/// <param name="inputExpression">Alternative input expression (via SET or RESET instructions on the left power rail).</param>
		/// <param name="parameters">Further configuration params</param>
		/// <returns>the network's language model</returns>
		ILadderLanguageModel GetLanguageModel(ILadderElement element, IIdentificationModel identificationModel, IExpression inputExpression, LanguageModelServiceParams parameters);

		/// <summary>
		/// Builds the language model for an element in a sequence.
		/// </summary>
		/// <param name="sequence">The element.</param>
		/// <param name="identificationModel">The identification model of the ladder editor.</param>
		/// <param name="inputExpression">Alternative input expression (via SET or RESET instructions on the left power rail).</param>
		/// <param name="parameters">Further configuration params</param>
		/// <returns>the network's language model</returns>
		ILadderLanguageModel GetLanguageModel(Sequence sequence, IIdentificationModel identificationModel, IExpression inputExpression, LanguageModelServiceParams parameters);

		/// <summary>
		/// Builds the language model for just the declaration of a ladder object.
		/// </summary>
		/// <param name="dataModel">The ladder data model.</param>
		/// <param name="identificationModel">The identification model of the ladder editor.</param>
		/// <param name="parameters">further configurations</param>
		/// <returns>the network's language model</returns>
		ISequenceStatement GetDeclarationLanguageModel(LadderDataModel dataModel, IIdentificationModel identificationModel, LanguageModelServiceParams parameters);

		/// <summary>
		/// Builds the language model for just the implementation of a ladder object.
		/// </summary>
		/// <param name="dataModel">The ladder data model.</param>
		/// <param name="identificationModel">The identification model of the ladder editor.</param>
		/// <param name="parameters">further configurations</param>
		/// <returns>the network's language model</returns>
		ISequenceStatement GetImplementationLanguageModel(LadderDataModel dataModel, IIdentificationModel identificationModel, LanguageModelServiceParams parameters);
	}
}
