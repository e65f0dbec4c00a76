using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements {
	/// <summary>
	/// Interface for a plain element that stands in for text that was not rendered due to lack of space.
	/// </summary>
	[ReleasedInterface]
	public interface IEmptyTextPlaceholderElement : IPlainElement {
	}
}
