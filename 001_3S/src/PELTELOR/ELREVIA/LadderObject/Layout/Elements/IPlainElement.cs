using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements {
	/// <summary>
	/// Interface for a plain element that contains no other element.
	/// </summary>
	[ReleasedInterface]
	public interface IPlainElement : ILayoutElementBase {
	}
}
