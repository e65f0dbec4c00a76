using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements {
	/// <summary>
	/// Interface for a container element that offers left and right sockets.
	/// </summary>
	[ReleasedInterface]
	public interface ISocketElement : ILayoutElementBase, IEnumerable<ILayoutElementBase> {
		/// <summary>
		/// Gets the left socket offsets (read-only).
		/// </summary>
		float[] LeftSocketOffsets { get; }

		/// <summary>
		/// Gets the right socket offsets (read-only).
		/// </summary>
		float[] RightSocketOffsets { get; }
	}
}
