/*
 * Paints a ladder layout for printing by overriding the base painter. The overrides for selection,
 * breakpoint, up/down position, modification, conditional position and message overlays draw
 * nothing, and the EN/ENO, alternative text and monitoring overrides return false. The remaining
 * elements are drawn with geometry run through Scale. Scale shrinks everything about the window's
 * location by ScaleFactor, which is below 1 only when the layout is wider than the print window.
 * Because the float-based PaintConnection override scales its own input, methods that have already
 * scaled their rectangle call base.PaintConnection instead.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PELTELOR.ELREVIA.LadderEditor.Paint;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;

namespace PELTELOR.ELREVIA.LadderEditor.Printing
{
    internal class PrintPainter : BasePainter
    {
        /// <summary>
        /// TEXT_SCALE applies to fonts only, on top of ScaleFactor.
        /// </summary>
        private const float TEXT_SCALE = 0.45f;
        internal float ScaleFactor { get; } = 1.0f;

        public PrintPainter(PaintVisitor visitor, Graphics g, Font font) : base(visitor, g, font)
        {
            // Only shrinks, never enlarges. For example, a layout 2000 wide in an 800-wide window
            // gives 0.4; a layout 600 wide keeps 1.
            if (visitor.Layout.Width > visitor.Window.Size.Width)
            {
                ScaleFactor = visitor.Window.Size.Width / visitor.Layout.Width;
            }
        }

        private RectangleF Scale(RectangleF rect)
        {
            // Scaling is about the window location, which stays fixed. With location X=100,
            // rect.X=600 and factor 0.4, x becomes 100 + 500 × 0.4 = 300, and a width of 50
            // becomes 20.
            float x = _visitor.Window.Location.X + (rect.X - _visitor.Window.Location.X) * ScaleFactor;
            float y = _visitor.Window.Location.Y + (rect.Y - _visitor.Window.Location.Y) * ScaleFactor;
            return new RectangleF(x, y, rect.Width * ScaleFactor, rect.Height * ScaleFactor);
        }

        private PointF Scale(PointF point)
        {
            float x = _visitor.Window.Location.X + (point.X - _visitor.Window.Location.X) * ScaleFactor;
            float y = _visitor.Window.Location.Y + (point.Y - _visitor.Window.Location.Y) * ScaleFactor;
            return new PointF(x, y);
        }

        private Font Scale(Font font)
        {
            // A new Font is created on every call, and the caller owns it. With size 10 and factor
            // 0.4, the new size is 10 × 0.45 × 0.4 = 1.8.
            return new Font(font.FontFamily, font.Size * TEXT_SCALE * ScaleFactor);
        }

        /// <summary>
        /// The part of the layout on the page: the window before it is shrunk by ScaleFactor.
        /// </summary>
        internal override RectangleF GetWindowRect()
        {
            // For example, an 800-wide window with factor 0.4 yields a width of 2000, which covers
            // the whole layout.
            return new RectangleF(_visitor.Window.Location, new SizeF(_visitor.Window.Width / ScaleFactor, _visitor.Window.Height / ScaleFactor));
        }

        internal override void PaintConditionalSelectionOverlay(RectangleF rect, bool selectable)
        {
        }
        internal override void PaintBreakpoint(RectangleF rect, ILayoutElementBase element)
        {
        }
        internal override bool PaintEnEnoBackground(ILayoutElementBase element, Graphics g, RectangleF? rect, StringFormat stringFormat, string[] lines)
        {
            return false;
        }
        internal override bool PaintAlternativeNetworkTextPart(ILayoutElementBase element, Graphics g, RectangleF rect, StringFormat stringFormat, string[] lines)
        {
            return false;
        }

        internal override void PaintModificationOverlay(RectangleF rect, Modification modification)
        {
        }
        internal override bool PaintMonitoringText(ILayoutElementBase element, Graphics g, RectangleF? rect, StringFormat stringFormat)
        {
            return false;
        }

        internal override bool PaintStaticMonitoringLine(GraphicsPath path, Graphics g, bool isPowerRail)
        {
            return false;
        }

        internal override void PaintConditionalPositionOverlay(RectangleF rect, IDictionary<GraphicalElement, object> attributes)
        {
        }
        internal override void PaintPositionUp(RectangleF rect, ILayoutElementBase element)
        {
        }
        internal override void PaintPositionDown(RectangleF rect, ILayoutElementBase element)
        {
        }
        internal override void PaintPositionPoint(RectangleF rect, ILayoutElementBase element)
        {
            // The rectangle is scaled here, so base.PaintConnection is used to keep the connection
            // from being scaled a second time.
            rect = Scale(rect);
            float y = rect.Y + rect.Height / 2;
            if (element.RenderingAttributes.OverlayWithConnection())
            {
                base.PaintConnection(rect.X, rect.Right, y);
            }
        }
        internal override void PaintPositionLast(RectangleF rect, ILayoutElementBase element)
        {
            // Drawn the same way as a position point.
            PaintPositionPoint(rect, element);
        }

        internal override void PaintContact(RectangleF rect, ILayoutElementBase element)
        {
            rect = Scale(rect);
            // Offline colours are used, so printed contacts and coils carry no live state.
            GetOfflineBooleanPenColors(element, out var pen, out var brush);
            var drawn = PaintGlyph(GlyphPath.CreateContact, rect, pen, brush, false, PaintLayer.Foreground);
            float y = rect.Y + rect.Height / 2;
            // Wires run from each rectangle edge to the glyph's actual drawn bounds. The coil
            // below draws only the left wire.
            base.PaintConnection(rect.X, drawn.X, y);
            base.PaintConnection(drawn.Right, rect.Right, y);
            PaintContactLikeModifiers(drawn, false, brush, element);
        }

        internal override void PaintCoil(RectangleF rect, ILayoutElementBase element)
        {
            rect = Scale(rect);
            GetOfflineBooleanPenColors(element, out var pen, out var brush);
            var drawn = PaintGlyph(GlyphPath.CreateCoil, rect, pen, brush, false, PaintLayer.Foreground);
            float y = rect.Y + rect.Height / 2;
            base.PaintConnection(rect.X, drawn.X, y);
            PaintContactLikeModifiers(drawn, false, brush, element);
        }

        internal override void PaintJump(RectangleF rect, ILayoutElementBase element)
        {
            rect = Scale(rect);
            var pen = _visitor.GdiObjectCache.GetPen("standarditemforeground", 1f);
            var brush = GetBrushMaybeOverwrittenForCommentedNetwork(element, "standarditembackground", false);
            // The flag is a square two thirds of the rectangle's width, set against the right edge
            // and vertically centred. For example, a width of 30 gives a 20×20 flag starting at
            // Right − 20.
            var size = 2 * rect.Width / 3;
            var centerY = rect.Y + rect.Height / 2;
            var flagRect = new RectangleF(rect.Right - size, centerY - (size / 2), size, size);
            PaintNegationJumpReturnIf(rect, element, element.RenderingAttributes.ModifierNegated());
            var drawn = PaintGlyph(GlyphPath.CreateRightArrow, flagRect, pen, brush, false, PaintLayer.Foreground);
            base.PaintConnection(rect.X, drawn.Left, centerY);
        }

        internal override void SchedulePaintText(ILayoutElementBase element, string[] lines, RectangleF rect)
        {
            // The rectangle is scaled now, before the scheduled lambda runs later on the
            // foreground layer.
            rect = Scale(rect);
            Layers.SchedulePaint(PaintLayer.Foreground, false, (g) =>
            {
                var stringFormat = new StringFormat
                {
                    Alignment = s_horizontalStringAlignments[element.RenderingAttributes.TextElementHorizonalAlignment()],
                    LineAlignment = s_verticalStringAlignments[element.RenderingAttributes.TextElementVerticalAlignment()],
                    FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip,
                };
                stringFormat.SetTabStops(0, new float[] { 16 });
                if (element.RenderingAttributes.TextElementShadedBackground())
                {
                    Brush shadedBrush = _visitor.GdiObjectCache.GetBrush("__textelementshadedbackground");
                    g.FillRectangle(shadedBrush, rect.X, rect.Y, rect.Width, rect.Height);
                }
                string brushId = element.RenderingAttributes.TextElementType() == TextElementType.Comment ? "__commenttext" : "__defaulttext";
                Brush brush = GetBrushMaybeOverwrittenForCommentedNetwork(element, brushId, true);
                float xInset = GetTextMarginToUse(stringFormat.Alignment) * ScaleFactor;
                float height = element.Height * ScaleFactor / lines.Length;
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    // Scale returns a new font, which is disposed after its line is drawn.
                    Font font = Scale(GetFontToUseWithStyle(element, line, out float addedWidth));
                    var lineRect = new RectangleF(xInset + rect.X, rect.Y + (i * height), rect.Width + addedWidth, height);
                    var size = g.MeasureString(line, font);
                    // When the measured text is wider than its box, the box grows leftward so its
                    // right edge stays put. For example, a width of 50 with a measured width of 70
                    // moves X left by 20 and sets the width to 70.
                    if (lineRect.Width < size.Width)
                    {
                        lineRect.X -= size.Width - lineRect.Width;
                        lineRect.Width = size.Width;
                    }
                    g.DrawString(line, font, brush, lineRect, stringFormat);
                    font.Dispose();
                }
            });
        }

        internal override void PaintNetworkBackgrounds(RectangleF rect, ILayoutElementBase element, bool selectable)
        {
            // Only selectable elements whose path has no element segments pass. A null element or
            // path makes the comparison false and returns.
            if (!selectable)
            {
                return;
            }
            if (!(element?.Path?.ElementPath.Length == 0))
            {
                return;
            }
            rect = Scale(rect);
            // Elements of a commented-out network get an opaque fill on the conditional overlay
            // layer.
            if (_visitor.IsElementPartOfOutCommentedNetwork(element))
            {
                Brush overlayBrush = _visitor.GdiObjectCache.GetBrush("defaultbackgroundopaque");
                Layers.SchedulePaint(PaintLayer.OverlayConditional, false, (g) =>
                {
                    g.FillRectangle(overlayBrush, rect);
                });
            }
        }

        internal override void SchedulePaintBackground(ILayoutElementBase element, RectangleF elementRect)
        {
            // The rectangle is scaled here and then painted by the base implementation; the same
            // holds for borders, return ends and block images below.
            base.SchedulePaintBackground(element, Scale(elementRect));
        }

        internal override void SchedulePaintBorder(ILayoutElementBase element, RectangleF elementRect)
        {
            base.SchedulePaintBorder(element, Scale(elementRect));
        }

        internal override void PaintReturnStart(RectangleF rect, ILayoutElementBase element)
        {
            rect = Scale(rect);
            var pen = _visitor.GdiObjectCache.GetPen("standarditemforeground", 1f);
            var brush = GetBrushMaybeOverwrittenForCommentedNetwork(element, "standarditembackground", false);
            var size = 2 * rect.Width / 3;
            var centerY = rect.Y + rect.Height / 2;
            var flagRect = new RectangleF(rect.Right - size, centerY - (size / 2), size, size);
            PaintNegationJumpReturnIf(rect, element, element.RenderingAttributes.ModifierNegated());
            var drawn = PaintGlyph(GlyphPath.CreateLeftArrow, flagRect, pen, brush, false, PaintLayer.Foreground);
            base.PaintConnection(rect.X, drawn.Left, centerY);
        }

        internal override void PaintReturnEnd(RectangleF rect, ILayoutElementBase element)
        {
            base.PaintReturnEnd(Scale(rect), element);
        }

        internal override void PaintBlockImage(RectangleF rect, ILayoutElementBase element)
        {
            base.PaintBlockImage(Scale(rect), element);
        }
        internal override void SchedulePaintElementMessageIndication(ILayoutElementBase element, RectangleF rect)
        {
        }

        internal override void PaintConnection(float x1, float x2, float y)
        {
            // This override receives layout coordinates and scales both endpoints about the window
            // origin, taking y from the first.
            var from = Scale(new PointF(x1, y));
            var to = Scale(new PointF(x2, y));
            var path = ConnectionPath.Create(from.X, to.X, from.Y);
            PaintAndDisposeConnection(path, false);
            RegisterPath(path, false);
        }

        internal override void PaintConnection(PointF from, PointF to, float breakRatio, bool isParallelOpen, bool isPowerRail = false)
        {
            // Power-rail connections are painted but not registered.
            var path = ConnectionPath.Create(Scale(from), Scale(to), breakRatio);
            PaintAndDisposeConnection(path, isPowerRail);
            if (!isPowerRail)
            {
                RegisterPath(path, isParallelOpen);
            }
        }

        internal override void PaintInputConnection(RectangleF rect, ILayoutElementBase element)
        {
            // The same scale-then-base.PaintConnection pattern is used, followed by the pin's
            // modifiers drawn in scaled space.
            rect = Scale(rect);
            var y = rect.Y + rect.Height / 2;
            base.PaintConnection(rect.X, rect.Right, y);
            PaintPinModifiers(rect, element, true);
        }

        internal override void PaintOutputConnection(RectangleF rect, ILayoutElementBase element)
        {
            rect = Scale(rect);
            var y = rect.Y + rect.Height / 2;
            base.PaintConnection(rect.X, rect.Right, y);
            PaintPinModifiers(rect, element, false);
        }
    }
}
