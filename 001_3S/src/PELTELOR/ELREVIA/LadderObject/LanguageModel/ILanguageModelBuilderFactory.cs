using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Interface for a ILanguageModelBuilderFactory
	/// </summary>
	[ReleasedInterface]
	public interface ILanguageModelBuilderFactory {
		/// <summary>
		/// Creates a LanguageModelBuilder
		/// </summary>
		/// <returns></returns>
		ILanguageModelBuilder6 CreateLanguageModelBuilder();
	}
}
