/*
 * Pairs a delegate type for glyph path factories with a static class that offers one such factory
 * per glyph class. Each Create method takes a target rectangle and forwards it unchanged to the
 * CreatePath method of a matching glyph instance, returning that method's path and its glyphRect.
 * Because every method has the delegate's signature, a method group such as
 * GlyphPath.CreateContact can be passed wherever a GlyphPathFactory is expected. The glyph
 * instances are the only state, and every caller shares them.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    /// <summary>
    /// Creates the path of a glyph fitted into rect; glyphRect receives the bounds the glyph
    /// actually takes. The caller owns the returned path.
    /// </summary>
    internal delegate GraphicsPath GlyphPathFactory(RectangleF rect, out RectangleF glyphRect);

    /// <summary>
    /// Glyph path factories, one per glyph class, each backed by one shared glyph instance that
    /// lives as long as the process. Every call returns a new path the caller must dispose.
    /// </summary>
    internal static class GlyphPath
    {
        /// <summary>
        /// Each glyph is created once, by the static field initializers, and is never replaced or
        /// disposed here. Any state a glyph keeps between calls is therefore seen by every caller
        /// of its factory.
        /// </summary>
        private static readonly ContactGlyph s_contact = new ContactGlyph();
        private static readonly CoilGlyph s_coil = new CoilGlyph();
        private static readonly RightArrowGlyph s_rightArrow = new RightArrowGlyph();
        private static readonly LeftArrowGlyph s_leftArrow = new LeftArrowGlyph();
        private static readonly NegationCircleGlyph s_negationCircle = new NegationCircleGlyph();
        private static readonly NegationSlashGlyph s_negationSlash = new NegationSlashGlyph();
        private static readonly SetGlyph s_set = new SetGlyph();
        private static readonly ResetGlyph s_reset = new ResetGlyph();
        private static readonly RisingEdgeGlyph s_risingEdge = new RisingEdgeGlyph();
        private static readonly FallingEdgeGlyph s_fallingEdge = new FallingEdgeGlyph();
        private static readonly PositionPointGlyph s_positionPoint = new PositionPointGlyph();
        private static readonly PositionUpGlyph s_positionUp = new PositionUpGlyph();
        private static readonly PositionDownGlyph s_positionDown = new PositionDownGlyph();
        private static readonly PositionLastGlyph s_positionLast = new PositionLastGlyph();

        /// <summary>
        /// glyphRect is whatever the glyph's CreatePath reports. This method neither adjusts rect
        /// on the way in nor checks the result on the way out.
        /// </summary>
        public static GraphicsPath CreateContact(RectangleF rect, out RectangleF glyphRect) => s_contact.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreateCoil(RectangleF rect, out RectangleF glyphRect) => s_coil.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreateRightArrow(RectangleF rect, out RectangleF glyphRect) => s_rightArrow.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreateLeftArrow(RectangleF rect, out RectangleF glyphRect) => s_leftArrow.CreatePath(rect, out glyphRect);

        /// <summary>
        /// The two negation factories are separate glyph classes with separate instances, so each
        /// can be passed as its own factory.
        /// </summary>
        public static GraphicsPath CreateNegationCircle(RectangleF rect, out RectangleF glyphRect) => s_negationCircle.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreateNegationSlash(RectangleF rect, out RectangleF glyphRect) => s_negationSlash.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreateSet(RectangleF rect, out RectangleF glyphRect) => s_set.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreateReset(RectangleF rect, out RectangleF glyphRect) => s_reset.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreateRisingEdge(RectangleF rect, out RectangleF glyphRect) => s_risingEdge.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreateFallingEdge(RectangleF rect, out RectangleF glyphRect) => s_fallingEdge.CreatePath(rect, out glyphRect);

        /// <summary>
        /// Each of the four position factories has its own instance, just like the symbol glyphs
        /// above.
        /// </summary>
        public static GraphicsPath CreatePositionPoint(RectangleF rect, out RectangleF glyphRect) => s_positionPoint.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreatePositionUp(RectangleF rect, out RectangleF glyphRect) => s_positionUp.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreatePositionDown(RectangleF rect, out RectangleF glyphRect) => s_positionDown.CreatePath(rect, out glyphRect);

        public static GraphicsPath CreatePositionLast(RectangleF rect, out RectangleF glyphRect) => s_positionLast.CreatePath(rect, out glyphRect);
    }
}
