using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements {
	/// <summary>
	/// Interface for a structured element that is a connected sequence of child elements.
	/// </summary>
	[ReleasedInterface]
	public interface IConnectionElement : ILayoutElementBase, IEnumerable<ILayoutElementBase> {
		/// <summary>
		/// Gets the connection leaves.
		/// </summary>
		ILayoutElementBase[] Leaves { get; }

		/// <summary>
		/// Gets the root element of the connection structure.
		/// </summary>
		ISocketElement Root { get; }
	}
}
