using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// A parameter (input/output).
	/// </summary>
	[ReleasedInterface]
	public interface IParameter {
		/// <summary>
		/// Gets the name of the parameter.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the type of the parameter.
		/// </summary>
		string Type { get; }
	}
}
