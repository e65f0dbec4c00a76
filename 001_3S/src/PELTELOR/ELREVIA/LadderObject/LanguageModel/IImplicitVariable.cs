using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Interface for nested variable 
	/// </summary>
	[ReleasedInterface]
	public interface IImplicitVariable {
		/// <summary>
		/// Position of the implicit variable in the text (use 'IPositionMask.UnknownPosition' 
		/// if not available)
		/// </summary>
		long Position { get; }
		/// <summary>
		/// Name of the variable.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Type of the variable.
		/// </summary>
		string Type { get; }
		/// <summary>
		/// Pragmas of the variable.
		/// </summary>
        IAttribute[] Attributes { get; }
	}
}
