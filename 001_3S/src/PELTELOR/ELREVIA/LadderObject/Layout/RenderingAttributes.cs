using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout
{
	/// <summary>
	/// Collection of attributes to mark layout element for rendering.
	/// </summary>
	[ReleasedClass]
	public static class RenderingAttributes
	{
		/// <summary>
		/// Glyphs (parameter: one the glyph explicit values).
		/// </summary>
		public enum Glyph
		{
            /// <summary>
            /// Generic Contact
            /// </summary>
			Contact,
            /// <summary>
            /// Generic Coil
            /// </summary>
			Coil,
            /// <summary>
            /// Return start (beginning of return statement in a network)
            /// </summary>
			ReturnStart,
            /// <summary>
            /// Return end (end of return statement in a network)
            /// </summary>
			ReturnEnd,
            /// <summary>
            /// Jump (end of jump statement in a network)
            /// </summary>
			Jump,
            /// <summary>
            /// Power rail
            /// </summary>
			PowerRail,
            /// <summary>
            /// Input connection (e.g. on power rail)
            /// </summary>
			InputConnection,
            /// <summary>
            /// Output connection (e.g. on power rail)
            /// </summary>
			OutputConnection,
            /// <summary>
            /// Opening of a parallel sequence
            /// </summary>
			ParallelOpen,
            /// <summary>
            /// Closing of a parallel sequence
            /// </summary>
			ParallelClosed,
			/// <summary>
			/// positon point: for a reached Position in Debugging
			/// </summary>
			PositionPoint,
			/// <summary>
			/// positon upper: for a upper-reached Position in Debugging
			/// </summary>
			PositionUp,
			/// <summary>
			/// positon lower: for a lower-reached Position in Debugging
			/// </summary>
			PositionDown,
			/// <summary>
			/// positon reached last time: for line with last Position in Debugging
			/// </summary>
			PositionLast,
			/// <summary>
			/// Breakpoint (e.g. placed before contact)
			/// </summary>
			Breakpoint,
			/// <summary>
			/// Bookmark (e.g. placed before sequence)
			/// </summary>
			Bookmark,

			/// <summary>Vertical connection line of an operand</summary>
			VerticalLine,

			/// <summary>Vertical connection line of an operand connected on the left</summary>
			VerticalLinePartedIn,

			/// <summary>Horizontal line</summary>
			LineHorizontal,

			/// <summary>Insertion position before a network</summary>
			NetworkBefore,

			/// <summary>Placeholder of an empty model</summary>
			PhantomBox,

			/// <summary>End of the power rail of a network</summary>
			RailEnd,

			/// <summary>Right power rail that terminates a branch</summary>
			RightPowerRail,
		};

		/// <summary>
		/// Graphical element (parameter: see desription).
		/// </summary>
		public enum GraphicalElement
		{
			/// <summary>
			/// No graphical element; it is used as initialization value of 'member'.
			/// </summary>
			None,
			/// <summary>
			/// Specify graphical element by a Multimedia type on your  
			/// take it into account for integrated Glyph drawing Mechanism.
			/// </summary>
			Glyph,
			/// <summary>
			/// Attribute for a (normalized) negated comparison.
			/// </summary>
			ModifierNegated,
			/// <summary>
			/// Attribute for a set coil.
			/// </summary>
			ModifierSet,
			/// <summary>
			/// Attribute for a reset coil.
			/// </summary>
			ModifierReset,
			/// <summary>
			/// Attribute for a rising-edge contact.
			/// </summary>
			ModifierEdgeRising,
			/// <summary>
			/// Attribute for a falling-edge contact.
			/// </summary>
			ModifierEdgeFalling,
			/// <summary>
			/// Attribute for commenting out.
			/// </summary>
			ModifierCommentedOut,
			/// <summary>
			/// Attribute for displaying text (1st param: see <see cref="TextElementType"/>).
			/// </summary>
			TextElementType,
			/// <summary>
			/// Attribute for displaying text (1st param: see <see cref="TextElementHorizontalAlignment"/>).
			/// </summary>
			TextElementHorizontalAlignment,
			/// <summary>
			/// Attribute for displaying text (1st param: see <see cref="TextElementVerticalAlignment"/>).
			/// </summary>
			TextElementVerticalAlignment,
			/// <summary>
			/// Attribute for displaying text (2nd param: if <c>true</c>, a shaded background will be drawn behind the text).
			/// </summary>
			TextElementShadedBackground,
			/// <summary>
			/// Attribute for displaying text (2nd param: if <c>true</c>, text will be drawn italic).
			/// </summary>
			TextElementReadOnly,
			/// <summary>
			/// not used now!
			/// Attribute for displaying text (2nd param: if <c>true</c>, text will be drawn bold).
			/// </summary>
			TextElementStyleBold,
			/// <summary>
			/// not used now!
			/// Attribute for displaying text (2nd param: if <c>true</c>, text will be drawn italic).
			/// </summary>
			TextElementStyleItalic,
			/// <summary>
			/// Attribute for displaying text (2nd param: if <c>true</c>, text will be drawn underlined).
			/// </summary>
			TextElementStyleUnderline,
			/// <summary>
			/// Attribute for drawing a container border (1st param: color as <c>string</c>).
			/// </summary>
			ContainerBorderColor,
			/// <summary>
			/// Attribute for drawing a container (1st param: border color as <c>string</c>, 2nd param: background color as <c>string</c>).
			/// </summary>
			ContainerBackgroundColor,
			/// <summary>
			/// Attribute for drawing a container border (1st param: edges which specifies the border 
			/// edges to be drawn; see <see cref="BorderEdges"/>).
			/// </summary>
			ContainerBorderEdges,
			/// <summary>
			/// Attribute for drawing a container border (1st param: when <c>true</c>, a thick border
			/// will be drawn around the container, else its usual border).
			/// </summary>
			ContainerUsesThickBorders,
			/// <summary>
			/// Attribute for drawing a container with a specified image (1st param: 
			/// FileName specifying the image to use as the container's background; note that the image will
			/// be stretched to fit into the assigned space.).
			/// </summary>
			ContainerBitmap,
			/// <summary>
			/// Attribute for drawing a branch with a sink (1st param: specifies where the sink ends; see <see cref="NavigationDirection"/>).
			/// </summary>
			BranchWithSink,
			/// <summary>
			/// Attribute for drawing a container that is overlayed with a connection (1st param: where to draw the connection line in).
			/// This include setting the direction of the connection line (left or right), and then its height and offset. It is used on contacts.
			/// </summary>
			OverlayWithConnection,
			/// <summary>
			/// Attribute for drawing a container that is overlayed with a connection (1st param: where to draw the connection line)
			/// and that overlays the original when drawn. It is the substitute of its container with a conenction on its own part.
			/// </summary>
			OverlayReplace,
			/// <summary>
			/// Attribute to set the container as selectable.
			/// </summary>
			ContainerSelectable,
			/// <summary>
			/// Attribute to set the line monitoring.
			/// </summary>
			LineMonitoring,
			/// <summary>
			/// Attribute to display the debug axes.
			/// </summary>
			DebugAxes,
			/// <summary>
			/// Attribute to set the debugging elements.
			/// </summary>
			DebugElement,
			/// <summary>
			/// Information about modification of an element
			/// </summary>
			Modification,

			/// <summary>Draws a line to the end of the branch</summary>
			AddEndLine,

			/// <summary>Marks the code of a structured text block</summary>
			Code,

			/// <summary>Coil output may be negated online</summary>
			CoilMayNegateOutputPin,

			/// <summary>Shown as online for debugging</summary>
			DebugForceOnline,

			/// <summary>Description text of a pin</summary>
			Description,

			/// <summary>Optional text that may be left out</summary>
			IsOptional,

			/// <summary>Drawn concatenated with its neighbours</summary>
			IsOrConcatenated,

			/// <summary>Text may be truncated</summary>
			IsTruncated,

			/// <summary>Text in a network label</summary>
			LaDEInLabel,

			/// <summary>Modification marker stretched over the text</summary>
			LaDETextElementModificationStretch,

			/// <summary>Margin of a network</summary>
			LaDOMargin,

			/// <summary>Network container</summary>
			LaDONetwork,

			/// <summary>Padding of the symbol area</summary>
			LaDOPadding,

			/// <summary>Separator line (parameter: the color name)</summary>
			LaDOSeparator,

			/// <summary>Navigation has no sibling on the x axis</summary>
			NavigationHasNotSibling,

			/// <summary>Navigation has a sibling on the x axis</summary>
			NavigationHasSibling,

			/// <summary>Navigation leads to the top element</summary>
			NavigationToTop,

			/// <summary>Closes the network on the right</summary>
			NetworkIsClosed,

			/// <summary>Overrides the on-top placement of a branch</summary>
			OverrideIsOnTop,

			/// <summary>Name shown top left in a block</summary>
			TopLeftName,
		};

		/// <summary>
		/// Directions from a navigation element where chained items aren't visible
		/// </summary>
		[System.Flags]
		public enum BorderEdges
		{
			/// <summary>
			/// No edges
			/// </summary>
			None = 0,
			/// <summary>
			/// Top edge
			/// </summary>
			Top = 0x0001,
			/// <summary>
			/// Left edge
			/// </summary>
			Left = 0x0002,
			/// <summary>
			/// Right edge
			/// </summary>
			Right = 0x0004,
			/// <summary>
			/// Bottom edge
			/// </summary>
			Bottom = 0x0008,
			/// <summary>
			/// All edges
			/// </summary>
			All = 0x000F
		}

		/// <summary>
		/// Modification of the element
		/// </summary>
		public enum Modification
		{
			/// <summary>
			/// No values are given, so members follow declaration order from None = 0 to NotEqual =
			/// 8. Inserting or reordering members renumbers every member after that point. The enum
			/// is not marked Flags, so each member is one distinct state.
			/// </summary>
			None,
			Added,
			Deleted,
			Changed,
			Accepted,
			/// <summary>
			/// AddedAccepted is a member of its own with value 5, so comparing against Added does
			/// not match it. DeletedAccepted (6) and ChangedAccepted (7) work the same way against
			/// Deleted and Changed.
			/// </summary>
			AddedAccepted,
			DeletedAccepted,
			ChangedAccepted,
			/// <summary>
			/// NotEqual has no Accepted counterpart.
			/// </summary>
			NotEqual,

			/// <summary>Switched on</summary>
			SwitchOn,

			/// <summary>Switched off</summary>
			SwitchOff,

			/// <summary>Breakpoint</summary>
			BreakPoint,
		}

		/// <summary>
		/// How text will be displayed.
		/// </summary>
		public enum TextElementType
		{
			/// <summary>
			/// Display text without any further modification.
			/// </summary>
			Plain,
			/// <summary>
			/// Display text as a comment.
			/// </summary>
			Comment,
			/// <summary>
			/// Display text as an expression (sea bottom in signals. Show strings in quotes)
			/// </summary>
			Expression,
			/// <summary>
			/// Display text as a Value Monitoring (like the expressions) 
			/// (will be colored different than expression in later version)
			/// </summary>
			Monitoring,

			/// <summary>Address</summary>
			Address,

			/// <summary>Title</summary>
			Title,

			/// <summary>Type information</summary>
			TypeInfo,
		}

		/// <summary>
		/// Horizontal Text alignment.
		/// </summary>
		public enum TextElementHorizontalAlignment
		{
			/// <summary>
			/// Align left.
			/// </summary>
			Left,
			/// <summary>
			/// Align center.
			/// </summary>
			Center,
			/// <summary>
			/// Align right.
			/// </summary>
			Right,

			/// <summary>Stretched</summary>
			Stretch,
		}

		/// <summary>
		/// Vertical Text alignment.
		/// </summary>
		public enum TextElementVerticalAlignment
		{
			/// <summary>
			/// Align top.
			/// </summary>
			Top,
			/// <summary>
			/// Align center.
			/// </summary>
			Center,
			/// <summary>
			/// Align bottom.
			/// </summary>
			Bottom
		}
	}
}
