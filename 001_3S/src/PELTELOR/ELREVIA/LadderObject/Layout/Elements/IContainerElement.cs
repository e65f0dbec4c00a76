using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements {
	/// <summary>
	/// Interface for an element that contains other elements.
	/// </summary>
	[ReleasedInterface]
	public interface IContainerElement : ILayoutElementBase, IEnumerable<ILayoutElementBase> {
	}
}
