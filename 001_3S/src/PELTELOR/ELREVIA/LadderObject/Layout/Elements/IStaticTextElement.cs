using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements {
	/// <summary>
	/// Interface for a text element with static content.
	/// </summary>
	[ReleasedInterface]
	public interface IStaticTextElement : ILayoutElementBase {
		/// <summary>
		/// Gets the (complete) text (read-only).
		/// </summary>
		string Content { get; }

		/// <summary>
		/// Gets the text divided into lines (read-only).
		/// </summary>
		string[] Lines { get; }
	}
}
