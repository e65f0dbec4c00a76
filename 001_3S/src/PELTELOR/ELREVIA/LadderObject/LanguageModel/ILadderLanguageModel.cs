using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Interface for the language model adapter.
	/// </summary>
	[ReleasedInterface]
	public interface ILadderLanguageModel {
		/// <summary>
		/// Gets the declaration language model for the edited ladder object.
		/// </summary>
		ISequenceStatement Declaration { get; }

		/// <summary>
		/// Gets the implementation language model for the edited ladder object.
		/// </summary>
		ISequenceStatement Implementation { get; }

		/// <summary>
		/// Gets the expression (condition) that represents the network input.
		/// </summary>
		IExpression Expression { get; }
	}
}
