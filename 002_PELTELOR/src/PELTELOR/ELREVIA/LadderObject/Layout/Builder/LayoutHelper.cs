/*
 * Shared layout pieces for the builders: an up/center/down insertion stack, a fixed position
 * point, and fixed-size spacing elements for networks. The two constants give every arrow and
 * position slot the same 1.5 by 1 size, so insertion stacks and position points line up.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public static class LayoutHelper
    {
        private const float stackElementWidth = 1.5f;
        private const float stackElementHeight = 1.0f;

        public delegate bool CanSetBreakpointAtPositionDelegate(ILadderPath itemPath);

        /// <summary>
        /// Both arrow elements are always added with their path and size, and hiding only leaves
        /// out the glyph. The slot and its navigation path therefore stay in the layout. A null
        /// path gives an element without a path, as ParallelLikeLayoutBuilder does for the down
        /// slot.
        /// </summary>
        public static StackElement BuildInsertionStack(ILadderPath path_Up, LayoutElementBase centerElement, ILadderPath path_Down, bool hideUpArrow, bool hideDownArrow)
        {
            var upElement = new PlainElement(stackElementWidth, stackElementHeight, null, path_Up) { Hint = "up"};
            if (!hideUpArrow)
                upElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.PositionUp);

            var downElement = new PlainElement(stackElementWidth, stackElementHeight, null, path_Down) { Hint = "down" };
            if (!hideDownArrow)
                downElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.PositionDown);

            return new StackElement(new LayoutElementBase[]
                                    {
                                        upElement,
                                        centerElement,
                                        downElement
                                    }, 1, 1, 0, 0.25f) { Hint = "positionsStack" };
        }

        /// <summary>
        /// Extension on the path that marks the insertion point; the element carries the
        /// PositionPoint glyph and the DebugElement attribute.
        /// </summary>
        public static LayoutElementBase BuildPlainPositionElement(this ILadderPath pathBefore)
        {
            var pos = new FixedPlainElement(
                        stackElementWidth,
                        stackElementHeight,
                        pathBefore)
            {
                RenderingAttributes =
                {
                    {
                        RenderingAttributes.GraphicalElement.Glyph,
                        RenderingAttributes.Glyph.PositionPoint
                    }
                }
            };
            pos.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.DebugElement);
            return pos;
        }

        /// <summary>
        /// Three units wide and one high, a fixed gap between network parts.
        /// </summary>
        public static PlainElement NetworkSpacingConstraint()
        {
            return new PlainElement(3f, 1f, null, null) { Hint = "spacing"};
        }

        /// <summary>
        /// Ten units wide with zero height, so it sets a minimum width without adding any height.
        /// </summary>
        public static PlainElement NetworkMinWidthSpacingConstraint()
        {
            return new PlainElement(10f, 0, null, null) { Hint = "spacing minWidth" };
        }

    }
}
