using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    /// <summary>
    /// Paints the layout elements the PaintVisitor hands over, in the visitor's coordinates, by
    /// scheduling paint actions into layers that are run when the visitor is disposed. The base
    /// does the screen painting; a derived painter replaces single members, as the print painter
    /// does. Members that a derived painter does not replace paint only through PaintConnection,
    /// so a painter that transforms connections transforms them too.
    /// </summary>
    internal abstract class BasePainter : IDisposable
    {
        private const float TEXT_MARGIN = 2f;
        private const float POWER_RAIL_WIDTH = 3f;
        private static readonly StringFormat s_measureFormat = CreateMeasureFormat();

        protected static readonly Dictionary<TextElementHorizontalAlignment, StringAlignment> s_horizontalStringAlignments =
            new Dictionary<TextElementHorizontalAlignment, StringAlignment>
            {
                { TextElementHorizontalAlignment.Left, StringAlignment.Near },
                { TextElementHorizontalAlignment.Center, StringAlignment.Center },
                { TextElementHorizontalAlignment.Right, StringAlignment.Far },
                { TextElementHorizontalAlignment.Stretch, StringAlignment.Near },
            };

        protected static readonly Dictionary<TextElementVerticalAlignment, StringAlignment> s_verticalStringAlignments =
            new Dictionary<TextElementVerticalAlignment, StringAlignment>
            {
                { TextElementVerticalAlignment.Top, StringAlignment.Near },
                { TextElementVerticalAlignment.Center, StringAlignment.Center },
                { TextElementVerticalAlignment.Bottom, StringAlignment.Far },
            };

        private static readonly Dictionary<Modification, string> s_modificationBrushes = new Dictionary<Modification, string>
        {
            { Modification.Added, "__modificationadded" },
            { Modification.AddedAccepted, "__modificationadded" },
            { Modification.Deleted, "__modificationdeleted" },
            { Modification.DeletedAccepted, "__modificationdeleted" },
            { Modification.Changed, "__modificationchanged" },
            { Modification.ChangedAccepted, "__modificationchanged" },
            { Modification.NotEqual, "__modificationchanged" },
        };

        protected readonly PaintVisitor _visitor;
        protected readonly Graphics _graphics;
        protected readonly Font _font;
        /// <summary>
        /// Paths and pens the scheduled actions still use; they are disposed with the painter,
        /// after the layers have been flushed.
        /// </summary>
        private readonly List<IDisposable> _ownedObjects = new List<IDisposable>();

        protected BasePainter(PaintVisitor visitor, Graphics g, Font font)
        {
            _visitor = visitor;
            _graphics = g;
            _font = font;
        }

        /// <summary>
        /// The scheduled paint actions, run in layer order by Flush.
        /// </summary>
        protected PaintLayers Layers { get; } = new PaintLayers();

        /// <summary>
        /// Returns the area whose elements are painted; elements outside it are skipped.
        /// </summary>
        internal virtual RectangleF GetWindowRect()
        {
            return _visitor.Window;
        }

        /// <summary>
        /// Paints the highlight of a selected element (a translucent fill and a border) when
        /// selected is true, or the lighter highlight of the hovered element when it is false.
        /// </summary>
        internal virtual void PaintConditionalSelectionOverlay(RectangleF rect, bool selected)
        {
            if (selected)
            {
                var brush = _visitor.GdiObjectCache.GetBrush("__selectionbackground");
                var pen = _visitor.GdiObjectCache.GetPen("__selectionborder", 1f);
                Layers.SchedulePaint(PaintLayer.Overlay, false, (g) =>
                {
                    g.FillRectangle(brush, rect);
                    g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
                });
            }
            else
            {
                var brush = _visitor.GdiObjectCache.GetBrush("__hoverbackground");
                Layers.SchedulePaint(PaintLayer.OverlayConditional, true, (g) => g.FillRectangle(brush, rect));
            }
        }

        /// <summary>
        /// Paints nothing: breakpoints exist only online.
        /// </summary>
        internal virtual void PaintBreakpoint(RectangleF rect, ILayoutElementBase element)
        {
        }

        /// <summary>
        /// Paints nothing and returns false: EN/ENO monitoring backgrounds exist only online.
        /// </summary>
        internal virtual bool PaintEnEnoBackground(ILayoutElementBase element, Graphics g, RectangleF? rect, StringFormat stringFormat, string[] lines)
        {
            return false;
        }

        /// <summary>
        /// Paints nothing and returns false, so the text is painted as it is; an online painter
        /// may paint a network text differently and return true.
        /// </summary>
        internal virtual bool PaintAlternativeNetworkTextPart(ILayoutElementBase element, Graphics g, RectangleF rect, StringFormat stringFormat, string[] lines)
        {
            return false;
        }

        /// <summary>
        /// Tints rect by the kind of modification: added green, deleted red, changed blue. The
        /// other kinds paint nothing.
        /// </summary>
        internal virtual void PaintModificationOverlay(RectangleF rect, Modification modification)
        {
            if (!s_modificationBrushes.TryGetValue(modification, out string brushId))
            {
                return;
            }
            var brush = _visitor.GdiObjectCache.GetBrush(brushId);
            Layers.SchedulePaint(PaintLayer.Overlay, false, (g) => g.FillRectangle(brush, rect));
        }

        /// <summary>
        /// Paints nothing and returns false: monitoring values exist only online.
        /// </summary>
        internal virtual bool PaintMonitoringText(ILayoutElementBase element, Graphics g, RectangleF? rect, StringFormat stringFormat)
        {
            return false;
        }

        /// <summary>
        /// Paints nothing and returns false, so the line is painted in the offline colour; an
        /// online painter may paint it in the colour of its monitored value and return true.
        /// </summary>
        internal virtual bool PaintStaticMonitoringLine(GraphicsPath path, Graphics g, bool isPowerRail)
        {
            return false;
        }

        /// <summary>
        /// Paints the marker that the attributes' glyph stands for (a position slot or a
        /// bookmark) over rect; the visitor calls this for the hovered position slot and for the
        /// bookmarks the editor shows.
        /// </summary>
        internal virtual void PaintConditionalPositionOverlay(RectangleF rect, IDictionary<GraphicalElement, object> attributes)
        {
            var glyph = attributes.Glyph();
            PaintMarker(GetMarkerFactory(glyph), rect, glyph == Glyph.Bookmark ? "__bookmark" : "__positionmarker", PaintLayer.OverlayConditional);
        }

        /// <summary>
        /// Paints the up marker of an insertion slot where the editor shows position markers.
        /// </summary>
        internal virtual void PaintPositionUp(RectangleF rect, ILayoutElementBase element)
        {
            PaintPositionMarkerIfShown(rect, element);
        }

        /// <summary>
        /// Paints the down marker of an insertion slot where the editor shows position markers.
        /// </summary>
        internal virtual void PaintPositionDown(RectangleF rect, ILayoutElementBase element)
        {
            PaintPositionMarkerIfShown(rect, element);
        }

        /// <summary>
        /// Paints the marker of an insertion point where the editor shows position markers, and
        /// a connection through it when the element asks to be overlaid with one. The line the
        /// slot sits on is painted by the visitor.
        /// </summary>
        internal virtual void PaintPositionPoint(RectangleF rect, ILayoutElementBase element)
        {
            if (element.RenderingAttributes.OverlayWithConnection())
            {
                PaintConnection(rect.X, rect.Right, rect.Y + rect.Height / 2);
            }
            PaintPositionMarkerIfShown(rect, element);
        }

        /// <summary>
        /// Paints the marker at the end of a sequence where the editor shows position markers.
        /// </summary>
        internal virtual void PaintPositionLast(RectangleF rect, ILayoutElementBase element)
        {
            PaintPositionMarkerIfShown(rect, element);
        }

        private void PaintPositionMarkerIfShown(RectangleF rect, ILayoutElementBase element)
        {
            if (element.Path != null && _visitor.Control?.GetEditorStateShowPositionMarkerForPath(element.Path) == true)
            {
                PaintMarker(GetMarkerFactory(element.RenderingAttributes.Glyph()), rect, "__positionmarker", PaintLayer.Overlay);
            }
        }

        /// <summary>
        /// Returns the marker glyph of a position slot; a bookmark is drawn as a small block, any
        /// other slot as a point.
        /// </summary>
        private static GlyphPathFactory GetMarkerFactory(Glyph? glyph)
        {
            return glyph switch
            {
                Glyph.PositionUp => GlyphPath.CreatePositionUp,
                Glyph.PositionDown => GlyphPath.CreatePositionDown,
                Glyph.PositionLast or Glyph.PhantomBox or Glyph.Bookmark => GlyphPath.CreatePositionLast,
                _ => GlyphPath.CreatePositionPoint,
            };
        }

        /// <summary>
        /// Fills the glyph at 70 percent of the height of rect, centred.
        /// </summary>
        private void PaintMarker(GlyphPathFactory factory, RectangleF rect, string brushId, PaintLayer layer)
        {
            var markerRect = RectangleF.Inflate(rect, -rect.Width * 0.15f, -rect.Height * 0.15f);
            PaintGlyph(factory, markerRect, null, _visitor.GdiObjectCache.GetBrush(brushId), true, layer);
        }

        /// <summary>
        /// Paints a contact: the glyph centred in rect, the lead lines from both edges of rect to
        /// the glyph, and its modifiers.
        /// </summary>
        internal virtual void PaintContact(RectangleF rect, ILayoutElementBase element)
        {
            GetBooleanPenColors(element, out var pen, out var brush);
            var drawn = PaintGlyph(GlyphPath.CreateContact, rect, pen, brush, false, PaintLayer.Foreground);
            float y = rect.Y + rect.Height / 2;
            PaintConnection(rect.X, drawn.X, y);
            PaintConnection(drawn.Right, rect.Right, y);
            PaintContactLikeModifiers(drawn, false, brush, element);
        }

        /// <summary>
        /// Paints a coil: the glyph centred in rect, the lead line from the left edge of rect and
        /// its modifiers. A coil ends its sequence, so nothing is painted to its right.
        /// </summary>
        internal virtual void PaintCoil(RectangleF rect, ILayoutElementBase element)
        {
            GetBooleanPenColors(element, out var pen, out var brush);
            var drawn = PaintGlyph(GlyphPath.CreateCoil, rect, pen, brush, false, PaintLayer.Foreground);
            PaintConnection(rect.X, drawn.X, rect.Y + rect.Height / 2);
            PaintContactLikeModifiers(drawn, false, brush, element);
        }

        /// <summary>
        /// Paints a jump: a right arrow two thirds of the width of rect at its right edge, the
        /// lead line to it and, when negated, a negation circle on the lead line. The label is a
        /// text element of its own.
        /// </summary>
        internal virtual void PaintJump(RectangleF rect, ILayoutElementBase element)
        {
            PaintArrowFlag(GlyphPath.CreateRightArrow, rect, element, true);
        }

        /// <summary>
        /// Paints the start of a return: a left arrow at the right edge of rect, the lead line to
        /// it and, when negated, a negation circle on the lead line.
        /// </summary>
        internal virtual void PaintReturnStart(RectangleF rect, ILayoutElementBase element)
        {
            PaintArrowFlag(GlyphPath.CreateLeftArrow, rect, element, true);
        }

        /// <summary>
        /// Paints the end of a return: a right arrow at the left edge of rect, closing the
        /// "RETURN" text that the start opened.
        /// </summary>
        internal virtual void PaintReturnEnd(RectangleF rect, ILayoutElementBase element)
        {
            PaintArrowFlag(GlyphPath.CreateRightArrow, rect, element, false);
        }

        /// <summary>
        /// Paints an arrow two thirds of the width of rect, vertically centred. Leading flags sit
        /// at the right edge behind a lead line that carries the negation circle when negated;
        /// other flags sit at the left edge.
        /// </summary>
        private void PaintArrowFlag(GlyphPathFactory factory, RectangleF rect, ILayoutElementBase element, bool leading)
        {
            var pen = _visitor.GdiObjectCache.GetPen("standarditemforeground", 1f);
            var brush = GetBrushMaybeOverwrittenForCommentedNetwork(element, "standarditembackground", false);
            var size = 2 * rect.Width / 3;
            var centerY = rect.Y + rect.Height / 2;
            var flagRect = new RectangleF(leading ? rect.Right - size : rect.X, centerY - size / 2, size, size);
            if (leading)
            {
                PaintNegationJumpReturnIf(rect, element, element.RenderingAttributes.ModifierNegated());
            }
            var drawn = PaintGlyph(factory, flagRect, pen, brush, false, PaintLayer.Foreground);
            if (leading)
            {
                PaintConnection(rect.X, drawn.Left, centerY);
            }
        }

        /// <summary>
        /// Paints a power rail. The rail of a network (RailEnd) is a thick vertical line down the
        /// middle of rect; the rail at the start of a sequence is a thick vertical line at the left
        /// edge of rect with the line of the sequence leaving it at the element's axis.
        /// </summary>
        internal virtual void PaintPowerRail(RectangleF rect, ILayoutElementBase element)
        {
            float x = element.RenderingAttributes.Glyph() == Glyph.RailEnd ? rect.X + rect.Width / 2 : rect.X;
            PaintConnection(new PointF(x, rect.Y), new PointF(x, rect.Bottom), 0f, false, true);
            if (element.RenderingAttributes.Glyph() != Glyph.RailEnd)
            {
                PaintConnection(rect.X, rect.Right, rect.Y + element.LeftAxis);
            }
        }

        /// <summary>
        /// Paints the connection of an input pin (or of an operand feeding one) across rect and
        /// the pin's modifiers at its right end, next to the block.
        /// </summary>
        internal virtual void PaintInputConnection(RectangleF rect, ILayoutElementBase element)
        {
            PaintConnection(rect.X, rect.Right, rect.Y + rect.Height / 2);
            PaintPinModifiers(rect, element, true);
        }

        /// <summary>
        /// Paints the connection of an output pin (or of an operand fed by one) across rect and
        /// the pin's modifiers at its left end, next to the block.
        /// </summary>
        internal virtual void PaintOutputConnection(RectangleF rect, ILayoutElementBase element)
        {
            PaintConnection(rect.X, rect.Right, rect.Y + rect.Height / 2);
            PaintPinModifiers(rect, element, false);
        }

        /// <summary>
        /// Paints the joints of a parallel (a ParallelOpen or ParallelClosed stack whose children
        /// are the branches): on the left, every branch is joined to the axis of the first one; on
        /// the right, every branch that ends in a connector is joined back to it. The vertical
        /// lines run through the middle of the stack's padding.
        /// </summary>
        internal virtual void PaintParallel(RectangleF rect, ILayoutElementBase element)
        {
            var branches = (element as IEnumerable<ILayoutElementBase>)?.ToList();
            if (branches == null || branches.Count == 0)
            {
                return;
            }
            bool isOpen = element.RenderingAttributes.Glyph() == Glyph.ParallelOpen;
            var first = branches[0];
            var leftJoin = new PointF(rect.X, rect.Y + first.Y + first.LeftAxis);
            var rightJoin = new PointF(rect.Right, rect.Y + first.Y + first.RightAxis);
            foreach (var branch in branches)
            {
                float left = rect.X + branch.X;
                PaintConnection(leftJoin, new PointF(left, rect.Y + branch.Y + branch.LeftAxis), 0.5f, isOpen);
                if (EndsWithConnector(branch))
                {
                    var branchEnd = new PointF(left + branch.Width, rect.Y + branch.Y + branch.RightAxis);
                    PaintConnection(branchEnd, rightJoin, 0.5f, isOpen);
                }
            }
        }

        /// <summary>
        /// A branch ends in a connector when the builder appended an input connection to it; a
        /// branch ending in a sink (BranchWithSink) is never joined back.
        /// </summary>
        private static bool EndsWithConnector(ILayoutElementBase branch)
        {
            var parts = (branch as IEnumerable<ILayoutElementBase>)?.ToList();
            return parts != null && parts.Count > 1
                && parts[parts.Count - 1].RenderingAttributes.Glyph() == Glyph.InputConnection
                && !parts[0].RenderingAttributes.BranchWithSink();
        }

        /// <summary>
        /// Joins each leaf of a connection element (an input sequence of a block) from its right
        /// end to its left socket on the root. The vertical lines are spread over the space
        /// between the widest leaf and the root, one lane per leaf.
        /// </summary>
        internal virtual void PaintConnectionElement(RectangleF rect, IConnectionElement element)
        {
            var leaves = element.Leaves;
            var root = element.Root;
            var offsets = root.LeftSocketOffsets;
            float leavesRight = leaves.Max(leaf => leaf.X + leaf.Width);
            float lane = (root.X - leavesRight) / leaves.Length;
            for (int i = 0; i < leaves.Length && i < offsets.Length; i++)
            {
                var leaf = leaves[i];
                var from = new PointF(rect.X + leaf.X + leaf.Width, rect.Y + leaf.Y + leaf.RightAxis);
                var to = new PointF(rect.X + root.X, rect.Y + root.Y + offsets[i]);
                float breakX = rect.X + leavesRight + lane * (i + 0.5f);
                float breakRatio = to.X > from.X ? (breakX - from.X) / (to.X - from.X) : 0f;
                PaintConnection(from, to, breakRatio, false);
            }
        }

        /// <summary>
        /// Schedules the lines of a text element, each in an equal share of the height of rect:
        /// aligned as the attributes say, on a shaded background when asked, in the colour of the
        /// text type (comments dark green), with the element's font style. Texts marked
        /// IsTruncated end in an ellipsis when too wide; other texts too wide for rect grow to the
        /// left, so their right edge stays.
        /// </summary>
        internal virtual void SchedulePaintText(ILayoutElementBase element, string[] lines, RectangleF rect)
        {
            var attributes = element.RenderingAttributes;
            bool truncate = RenderingAttributesExtensions.GetFlag(attributes, GraphicalElement.IsTruncated);
            Layers.SchedulePaint(PaintLayer.Foreground, false, (g) =>
            {
                using (var stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
                {
                    stringFormat.Alignment = s_horizontalStringAlignments[attributes.TextElementHorizonalAlignment()];
                    stringFormat.LineAlignment = s_verticalStringAlignments[attributes.TextElementVerticalAlignment()];
                    stringFormat.FormatFlags = truncate ? StringFormatFlags.NoWrap : StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                    stringFormat.Trimming = truncate ? StringTrimming.EllipsisCharacter : StringTrimming.None;
                    stringFormat.SetTabStops(0, new float[] { 16 });
                    if (PaintMonitoringText(element, g, rect, stringFormat))
                    {
                        return;
                    }
                    if (attributes.TextElementShadedBackground())
                    {
                        g.FillRectangle(_visitor.GdiObjectCache.GetBrush("__textelementshadedbackground"), rect);
                    }
                    PaintEnEnoBackground(element, g, rect, stringFormat, lines);
                    if (PaintAlternativeNetworkTextPart(element, g, rect, stringFormat, lines))
                    {
                        return;
                    }
                    var textType = attributes.TextElementType();
                    string brushId = textType == TextElementType.Comment || textType == TextElementType.TypeInfo ? "__commenttext" : "__defaulttext";
                    Brush brush = GetBrushMaybeOverwrittenForCommentedNetwork(element, brushId, true);
                    float xInset = GetTextMarginToUse(stringFormat.Alignment);
                    float height = rect.Height / Math.Max(1, lines.Length);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        Font font = GetFontToUseWithStyle(element, lines[i], out float addedWidth);
                        var lineRect = new RectangleF(rect.X + xInset, rect.Y + i * height, rect.Width + addedWidth, height);
                        if (!truncate)
                        {
                            float width = g.MeasureString(lines[i], font, PointF.Empty, s_measureFormat).Width;
                            if (lineRect.Width < width)
                            {
                                lineRect.X -= width - lineRect.Width;
                                lineRect.Width = width;
                            }
                        }
                        g.DrawString(lines[i], font, brush, lineRect, stringFormat);
                    }
                }
            });
        }

        /// <summary>
        /// Fades an out-commented network: the network element (empty element path) gets a
        /// translucent white cover over everything painted in it. Elements that cannot be selected
        /// paint nothing.
        /// </summary>
        internal virtual void PaintNetworkBackgrounds(RectangleF rect, ILayoutElementBase element, bool selectable)
        {
            if (!selectable || !(element?.Path?.ElementPath.Length == 0) || !_visitor.IsElementPartOfOutCommentedNetwork(element))
            {
                return;
            }
            Brush overlayBrush = _visitor.GdiObjectCache.GetBrush("defaultbackgroundopaque");
            Layers.SchedulePaint(PaintLayer.OverlayConditional, false, (g) => g.FillRectangle(overlayBrush, rect));
        }

        /// <summary>
        /// Fills the element in its ContainerBackgroundColor, behind everything else; elements
        /// without that colour paint nothing.
        /// </summary>
        internal virtual void SchedulePaintBackground(ILayoutElementBase element, RectangleF elementRect)
        {
            string brushId = element.RenderingAttributes.ContainerBackgroundColor();
            if (brushId == null)
            {
                return;
            }
            Brush brush = GetBrushMaybeOverwrittenForCommentedNetwork(element, brushId, false);
            Layers.SchedulePaint(PaintLayer.Background, false, (g) => g.FillRectangle(brush, elementRect));
        }

        /// <summary>
        /// Draws the edges named by ContainerBorderEdges in the ContainerBorderColor, else in the
        /// colour of a LaDOSeparator, else black; two pixels wide for thick borders.
        /// </summary>
        internal virtual void SchedulePaintBorder(ILayoutElementBase element, RectangleF elementRect)
        {
            var attributes = element.RenderingAttributes;
            var edges = attributes.ContainerBorderEdges();
            if (edges == BorderEdges.None)
            {
                return;
            }
            attributes.TryGetValue(GraphicalElement.LaDOSeparator, out object separatorColor);
            string penId = attributes.ContainerBorderColor() ?? separatorColor as string ?? "standarditemforeground";
            Pen pen = _visitor.GdiObjectCache.GetPen(penId, attributes.ContainerUsesThickBorders() ? 2f : 1f);
            var r = elementRect;
            Layers.SchedulePaint(PaintLayer.Foreground, false, (g) =>
            {
                DrawEdgeIf(g, pen, edges, BorderEdges.Top, r.Left, r.Top, r.Right, r.Top);
                DrawEdgeIf(g, pen, edges, BorderEdges.Bottom, r.Left, r.Bottom, r.Right, r.Bottom);
                DrawEdgeIf(g, pen, edges, BorderEdges.Left, r.Left, r.Top, r.Left, r.Bottom);
                DrawEdgeIf(g, pen, edges, BorderEdges.Right, r.Right, r.Top, r.Right, r.Bottom);
            });
        }

        private static void DrawEdgeIf(Graphics g, Pen pen, BorderEdges edges, BorderEdges edge, float x1, float y1, float x2, float y2)
        {
            if ((edges & edge) != 0)
            {
                g.DrawLine(pen, x1, y1, x2, y2);
            }
        }

        /// <summary>
        /// Draws the image the control has for the block, fitted into rect with its aspect ratio
        /// kept and centred; the image is disposed once drawn. Nothing is painted when the control
        /// has no image.
        /// </summary>
        internal virtual void PaintBlockImage(RectangleF rect, ILayoutElementBase element)
        {
            var image = _visitor.Control?.GetBlockImage(element.Path?.WithoutPart(), _visitor.IsElementPartOfOutCommentedNetwork(element));
            if (image == null)
            {
                return;
            }
            float scale = Math.Min(rect.Width / image.Width, rect.Height / image.Height);
            var imageRect = new RectangleF(rect.X + (rect.Width - image.Width * scale) / 2, rect.Y + (rect.Height - image.Height * scale) / 2,
                image.Width * scale, image.Height * scale);
            _ownedObjects.Add(image);
            Layers.SchedulePaint(PaintLayer.Foreground, false, (g) => g.DrawImage(image, imageRect));
        }

        /// <summary>
        /// Paints nothing: message indications are left to an online painter.
        /// </summary>
        internal virtual void SchedulePaintElementMessageIndication(ILayoutElementBase element, RectangleF rect)
        {
        }

        /// <summary>
        /// Paints a horizontal connection from x1 to x2 at y and registers it with the visitor.
        /// </summary>
        internal virtual void PaintConnection(float x1, float x2, float y)
        {
            var path = ConnectionPath.Create(x1, x2, y);
            PaintAndDisposeConnection(path, false);
            RegisterPath(path, false);
        }

        /// <summary>
        /// Paints an orthogonal connection (see ConnectionPath) and registers it with the visitor,
        /// as a parallel path when isParallelOpen is set. Power rails are painted thick and not
        /// registered.
        /// </summary>
        internal virtual void PaintConnection(PointF from, PointF to, float breakRatio, bool isParallelOpen, bool isPowerRail = false)
        {
            var path = ConnectionPath.Create(from, to, breakRatio);
            PaintAndDisposeConnection(path, isPowerRail);
            if (!isPowerRail)
            {
                RegisterPath(path, isParallelOpen);
            }
        }

        /// <summary>
        /// Schedules the path in the line colour (thick for power rails) unless
        /// PaintStaticMonitoringLine paints it. The painter takes the path over and disposes it
        /// once the layers have been flushed.
        /// </summary>
        protected void PaintAndDisposeConnection(GraphicsPath path, bool isPowerRail)
        {
            var pen = _visitor.GdiObjectCache.GetPen("standarditemforeground", isPowerRail ? POWER_RAIL_WIDTH : 1f);
            _ownedObjects.Add(path);
            Layers.SchedulePaint(PaintLayer.Foreground, false, (g) =>
            {
                if (!PaintStaticMonitoringLine(path, g, isPowerRail))
                {
                    g.DrawPath(pen, path);
                }
            });
        }

        /// <summary>
        /// Adds the path to the visitor's painted paths, and to its parallel paths as well when
        /// isParallelOpen is set.
        /// </summary>
        protected void RegisterPath(GraphicsPath path, bool isParallelOpen)
        {
            _visitor.PaintedPaths.Add(path);
            if (isParallelOpen)
            {
                _visitor.ParallelPaths.Add(path);
            }
        }

        /// <summary>
        /// Schedules a registered path once more, after the foreground painted so far, so that
        /// connections lie on top of texts and fills; modifiers painted on top of lines stay above
        /// it.
        /// </summary>
        internal void SchedulePaintLate(GraphicsPath path, bool isParallel)
        {
            var pen = _visitor.GdiObjectCache.GetPen("standarditemforeground", 1f);
            Layers.SchedulePaint(PaintLayer.Foreground, false, (g) => g.DrawPath(pen, path));
        }

        /// <summary>
        /// Gives the pen and fill brush of a boolean symbol (contact or coil): offline both in the
        /// item foreground colour; an online painter may colour them by the symbol's value.
        /// </summary>
        protected virtual void GetBooleanPenColors(ILayoutElementBase element, out Pen pen, out Brush brush)
        {
            GetOfflineBooleanPenColors(element, out pen, out brush);
        }

        /// <summary>
        /// Gives the pen and fill brush of a boolean symbol (contact or coil) while offline: both
        /// in the item foreground colour.
        /// </summary>
        protected void GetOfflineBooleanPenColors(ILayoutElementBase element, out Pen pen, out Brush brush)
        {
            pen = _visitor.GdiObjectCache.GetPen("standarditemforeground", 1f);
            brush = GetBrushMaybeOverwrittenForCommentedNetwork(element, "standarditemforeground", false);
        }

        /// <summary>
        /// Returns the brush of brushId, except for texts of an out-commented network, which get
        /// the comment text colour.
        /// </summary>
        protected Brush GetBrushMaybeOverwrittenForCommentedNetwork(ILayoutElementBase element, string brushId, bool isText)
        {
            if (isText && _visitor.IsElementPartOfOutCommentedNetwork(element))
            {
                brushId = "__commenttext";
            }
            return _visitor.GdiObjectCache.GetBrush(brushId);
        }

        /// <summary>
        /// Schedules the glyph the factory fits into rect: filled with brush and outlined with pen
        /// (either may be null), smoothed when the glyph has curves. Returns the bounds the glyph
        /// takes.
        /// </summary>
        protected RectangleF PaintGlyph(GlyphPathFactory factory, RectangleF rect, Pen pen, Brush brush, bool onTop, PaintLayer layer)
        {
            var path = factory(rect, out RectangleF glyphRect);
            bool smooth = path.PathTypes.Any(type => (type & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Bezier);
            Layers.SchedulePaint(layer, onTop, (g) =>
            {
                var smoothingMode = g.SmoothingMode;
                if (smooth)
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                }
                if (brush != null)
                {
                    g.FillPath(brush, path);
                }
                if (pen != null)
                {
                    g.DrawPath(pen, path);
                }
                g.SmoothingMode = smoothingMode;
                path.Dispose();
            });
            return glyphRect;
        }

        /// <summary>
        /// Paints the modifiers of a contact or coil in the middle of the drawn glyph, stroked
        /// with the glyph's brush: a slash for negation, the Set or Reset glyph, the rising or
        /// falling edge glyph.
        /// </summary>
        protected void PaintContactLikeModifiers(RectangleF drawn, bool onTop, Brush brush, ILayoutElementBase element)
        {
            var attributes = element.RenderingAttributes;
            float size = drawn.Height * 0.45f;
            var inner = new RectangleF(drawn.X + (drawn.Width - size) / 2, drawn.Y + (drawn.Height - size) / 2, size, size);
            var pen = new Pen(brush, Math.Max(1f, drawn.Height / 12f));
            _ownedObjects.Add(pen);
            foreach (var factory in GetModifierGlyphs(attributes, true))
            {
                PaintGlyph(factory, inner, pen, null, onTop, PaintLayer.Foreground);
            }
        }

        /// <summary>
        /// Paints the modifiers of a pin connection at the end next to the block (right for
        /// inputs, left for outputs): a negation circle on the line, and above the line the Set
        /// or Reset glyph and the rising or falling edge glyph.
        /// </summary>
        protected void PaintPinModifiers(RectangleF rect, ILayoutElementBase element, bool isInput)
        {
            var attributes = element.RenderingAttributes;
            float size = Math.Min(rect.Width, rect.Height) * 0.8f;
            float x = isInput ? rect.Right - size : rect.X;
            float centerY = rect.Y + rect.Height / 2;
            var pen = _visitor.GdiObjectCache.GetPen("standarditemforeground", 1f);
            if (attributes.ModifierNegated())
            {
                var brush = GetBrushMaybeOverwrittenForCommentedNetwork(element, "standarditembackground", false);
                PaintGlyph(GlyphPath.CreateNegationCircle, new RectangleF(x, centerY - size / 2, size, size), pen, brush, true, PaintLayer.Foreground);
            }
            var above = new RectangleF(x, centerY - size * 1.25f, size, size);
            foreach (var factory in GetModifierGlyphs(attributes, false))
            {
                PaintGlyph(factory, above, pen, null, true, PaintLayer.Foreground);
            }
        }

        private static IEnumerable<GlyphPathFactory> GetModifierGlyphs(IDictionary<GraphicalElement, object> attributes, bool withNegation)
        {
            if (withNegation && attributes.ModifierNegated())
            {
                yield return GlyphPath.CreateNegationSlash;
            }
            if (attributes.ModifierSet())
            {
                yield return GlyphPath.CreateSet;
            }
            if (attributes.ModifierReset())
            {
                yield return GlyphPath.CreateReset;
            }
            if (attributes.ModifierEdgeRising())
            {
                yield return GlyphPath.CreateRisingEdge;
            }
            if (attributes.ModifierEdgeFalling())
            {
                yield return GlyphPath.CreateFallingEdge;
            }
        }

        /// <summary>
        /// Paints the negation circle of a negated jump or return at the left of rect, on its lead
        /// line; nothing when negated is false.
        /// </summary>
        protected void PaintNegationJumpReturnIf(RectangleF rect, ILayoutElementBase element, bool negated)
        {
            if (!negated)
            {
                return;
            }
            float size = rect.Width / 3;
            var pen = _visitor.GdiObjectCache.GetPen("standarditemforeground", 1f);
            var brush = GetBrushMaybeOverwrittenForCommentedNetwork(element, "standarditembackground", false);
            var circleRect = new RectangleF(rect.X, rect.Y + rect.Height / 2 - size / 2, size, size);
            PaintGlyph(GlyphPath.CreateNegationCircle, circleRect, pen, brush, true, PaintLayer.Foreground);
        }

        /// <summary>
        /// Returns the horizontal shift of a text line away from the element edge it is aligned
        /// to: right for left-aligned text, left for right-aligned text, none when centred.
        /// </summary>
        protected float GetTextMarginToUse(StringAlignment alignment)
        {
            switch (alignment)
            {
                case StringAlignment.Near:
                    return TEXT_MARGIN;
                case StringAlignment.Far:
                    return -TEXT_MARGIN;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Returns the painter's font in the element's style: bold for bold texts and titles,
        /// italic for italic and read-only texts, underlined when asked. addedWidth is how much
        /// wider the line is in that style than in the font the layout measured it with.
        /// </summary>
        protected Font GetFontToUseWithStyle(ILayoutElementBase element, string line, out float addedWidth)
        {
            var attributes = element.RenderingAttributes;
            var style = _font.Style;
            if (attributes.TextElementBold() || attributes.TextElementType() == TextElementType.Title)
            {
                style |= FontStyle.Bold;
            }
            if (attributes.TextElementItalic() || attributes.TextElementReadOnly())
            {
                style |= FontStyle.Italic;
            }
            if (attributes.TextElementUnderline())
            {
                style |= FontStyle.Underline;
            }
            var font = _visitor.GdiObjectCache.GetFont(_font, style);
            addedWidth = 0f;
            if (font != _font && !string.IsNullOrEmpty(line))
            {
                addedWidth = Math.Max(0f, _graphics.MeasureString(line, font, PointF.Empty, s_measureFormat).Width
                    - _graphics.MeasureString(line, _font, PointF.Empty, s_measureFormat).Width);
            }
            return font;
        }

        private static StringFormat CreateMeasureFormat()
        {
            var format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }

        /// <summary>
        /// Runs all scheduled paint actions in layer order.
        /// </summary>
        internal void Flush()
        {
            Layers.Flush(_graphics);
        }

        /// <summary>
        /// Disposes the paths, pens and images the scheduled actions used; call it after Flush.
        /// </summary>
        public void Dispose()
        {
            foreach (var owned in _ownedObjects)
            {
                owned.Dispose();
            }
            _ownedObjects.Clear();
        }
    }
}
