using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Interface for attribute pragmatas
	/// </summary>
	[ReleasedInterface]
	public interface IAttribute {
		/// <summary>
		/// Name of the attribute
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Value of the attribute (can be <c>null</c>)
		/// </summary>
		string Value { get; }
	}
}
