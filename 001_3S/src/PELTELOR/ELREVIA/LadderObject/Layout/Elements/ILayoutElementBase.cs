using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements {
	/// <summary>
	/// Interface for all elements with a coordinate system (e.g. sockets etc.).
	/// </summary>
	[ReleasedInterface]
	public interface ILayoutElementBase {
		/// <summary>
		/// Gets the x coordinate of the layouted element relative to its container.
		/// </summary>
		float X { get; }

		/// <summary>
		/// Gets the y coordinate of the layouted element relative to its container.
		/// </summary>
		float Y { get; }

		/// <summary>
		/// Gets the (relative) width of the layouted element relative to its container (read-only).
		/// </summary>
		float Width { get; }

		/// <summary>
		/// Gets the (relative) height of the layouted element relative to its container (read-only).
		/// </summary>
		float Height { get; }

		/// <summary>
		/// Gets the left axis position of the layouted element relative to its container (read-only).
		/// </summary>
		float LeftAxis { get; }

		/// <summary>
		/// Gets the right axis position of the layouted element relative to its container (read-only).
		/// </summary>
		float RightAxis { get; }

		/// <summary>
		/// Gets the (internal) rendering attributes, required in order to draw the component correctly (read-only).
		/// In order to use rendering attributes, the container (a socket element) is the owner of the attributes,
		/// the other element types only for layouting purposes.
		/// </summary>
		IDictionary<RenderingAttributes.GraphicalElement, object> RenderingAttributes { get; }

		/// <summary>
		/// Accepts visitors for element tree traversal.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
		void Accept(ILayoutElementVisitor visitor);

		/// <summary>
		/// Gets the element path
		/// </summary>
		ILadderPath Path { get; }
	}
}
