using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout
{
	/// <summary>
	/// Visitor for layout element hierarchy.
	/// </summary>
	[ReleasedInterface]
	public interface ILayoutElementVisitor
	{
		/// <summary>
		/// Visits a connection element.
		/// </summary>
		/// <param name="element">The element.</param>
		void Visit(IConnectionElement element);

		/// <summary>
		/// Visits a container element.
		/// </summary>
		/// <param name="element">The element.</param>
		void Visit(IContainerElement element);

		/// <summary>
		/// Visits a plain element.
		/// </summary>
		/// <param name="element">The element.</param>
		void Visit(IPlainElement element);

		/// <summary>
		/// Visits a socket element.
		/// </summary>
		/// <param name="element">The element.</param>
		void Visit(ISocketElement element);

		/// <summary>
		/// Visits a text element.
		/// </summary>
		/// <param name="element">The element.</param>
		void Visit(IStaticTextElement element);

		/// <summary>
		/// Visits a text element.
		/// </summary>
		/// <param name="element">The element.</param>
		void Visit(IDynamicTextElement element);
	}
}
