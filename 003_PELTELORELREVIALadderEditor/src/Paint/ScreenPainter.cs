/*
 * Paints the monitoring values on top of what the base painter draws, using the control's inline
 * monitoring when it is there. Each override first looks up that monitoring and the watch box,
 * expression watch box, watch line or breakpoint image that belongs to the element or path. If
 * there is none, the override returns false or falls back to the base method. Pens and brushes
 * always come from the visitor's GDI object cache by key, so nothing is created per paint.
 * Breakpoint circles are not drawn at once: they are scheduled on the overlay layer.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using PELTELOR.ELREVIA.LadderEditor.Monitoring;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    /// <summary>
    /// Painter for the editor on screen. Offline the base painter does the painting; online it adds
    /// what the control's inline monitoring holds: the values of the watch boxes, contacts and coils
    /// and lines in the colour of their value, and the breakpoints.
    /// </summary>
    internal sealed class ScreenPainter : BasePainter
    {
        public ScreenPainter(PaintVisitor visitor, Graphics g, Font font) : base(visitor, g, font)
        {
        }

        /// <summary>
        /// This is null when the visitor has no control or the control has no inline monitoring;
        /// every override below then behaves as offline.
        /// </summary>
        private InlineMonitoring Monitoring => _visitor.Control?.InlineMonitoring;

        /// <summary>
        /// A new parameter set is built on each call from cached objects. The TRUE pen is 2 wide
        /// and the FALSE pen 1 wide, so TRUE lines stand out.
        /// </summary>
        private MonitoringPaintParams PaintParams(StringFormat stringFormat)
        {
            return new MonitoringPaintParams
            {
                MonitoringFont = _font,
                StringFormat = stringFormat,
                TextBrush = _visitor.GdiObjectCache.GetBrush("__defaulttext"),
                BackgroundBrush = _visitor.GdiObjectCache.GetBrush("standarditembackground"),
                BoolTrueBrush = _visitor.GdiObjectCache.GetBrush("__monitoringtrue"),
                BoolFalseBrush = _visitor.GdiObjectCache.GetBrush("__monitoringfalse"),
                BoolTruePen = _visitor.GdiObjectCache.GetPen("__monitoringtrue", 2f),
                BoolFalsePen = _visitor.GdiObjectCache.GetPen("__monitoringfalse", 1f),
            };
        }

        protected override void GetBooleanPenColors(ILayoutElementBase element, out Pen pen, out Brush brush)
        {
            var watchBox = Monitoring?.GetWatchBox(element);
            // Only a value that is read successfully and is exactly true switches colours. A false
            // or null value, a failed read or a missing watch box all keep the base colours.
            if (watchBox != null && watchBox.GetBooleanMonitoringValue(out bool? value) && value == true)
            {
                pen = _visitor.GdiObjectCache.GetPen("__monitoringtrue", 2f);
                brush = _visitor.GdiObjectCache.GetBrush("__monitoringtrue");
                return;
            }
            base.GetBooleanPenColors(element, out pen, out brush);
        }

        internal override bool PaintMonitoringText(ILayoutElementBase element, Graphics g, RectangleF? rect, StringFormat stringFormat)
        {
            // Only elements whose path part is MonitoringText are looked up; an element without a
            // path gets no watch box.
            var watchBox = element.Path?.Part == LadderPathPart.MonitoringText ? Monitoring?.GetWatchBox(element) : null;
            if (watchBox == null)
            {
                // False tells the caller that nothing was painted here.
                return false;
            }
            watchBox.Paint(g, rect, PaintParams(stringFormat));
            return true;
        }

        internal override bool PaintEnEnoBackground(ILayoutElementBase element, Graphics g, RectangleF? rect, StringFormat stringFormat, string[] lines)
        {
            var watchBox = Monitoring?.GetExpWatchBox(element);
            // The lines are joined with single spaces, for example {"EN", "x"} becomes "EN x". The
            // result of PaintEnEno is passed on, so it can still report false.
            return watchBox != null && watchBox.PaintEnEno(g, rect, PaintParams(stringFormat), string.Join(" ", lines));
        }

        internal override bool PaintStaticMonitoringLine(GraphicsPath path, Graphics g, bool isPowerRail)
        {
            var monitoring = Monitoring;
            if (monitoring == null)
            {
                return false;
            }
            // The left power rail always carries TRUE.
            if (isPowerRail)
            {
                // The rail pen is 3 wide, thicker than the 2-wide TRUE pen used elsewhere.
                g.DrawPath(_visitor.GdiObjectCache.GetPen("__monitoringtrue", 3f), path);
                return true;
            }
            var watchLine = monitoring.GetExpWatchLine(path, false);
            // The result is false when no watch line matches the path.
            return watchLine != null && watchLine.PaintMonitoringLine(g, PaintParams(StringFormat.GenericDefault));
        }

        /// <summary>
        /// Paints the image the breakpoint handler gives for the element, and over it a circle for a
        /// breakpoint: filled when it is enabled, with a yellow centre when it is hit.
        /// </summary>
        internal override void PaintBreakpoint(RectangleF rect, ILayoutElementBase element)
        {
            var breakpoints = Monitoring?.Breakpoints;
            int imageLayer = 0;
            // imageLayer stays 0 when the element has no path or there are no breakpoints;
            // otherwise BPImageForElement sets it.
            var image = element.Path == null ? null : breakpoints?.BPImageForElement(element.Path, out imageLayer);
            if (image == null)
            {
                return;
            }
            // The circle is the largest square centred in rect. For example, a rect of 40 by 20 at
            // (0,0) gives size 20 and a circle at (10,0,20,20).
            float size = System.Math.Min(rect.Width, rect.Height);
            var circle = new RectangleF(rect.X + (rect.Width - size) / 2, rect.Y + (rect.Height - size) / 2, size, size);
            // The lambda runs later and captures image, circle and imageLayer as they are now.
            Layers.SchedulePaint(PaintLayer.Overlay, false, (g) =>
            {
                g.DrawImage(image, circle);
                // Layer 0 draws only the image.
                if (imageLayer == 0)
                {
                    return;
                }
                var color = _visitor.GdiObjectCache.GetBrush("__breakpoint");
                // Layer 1 draws a ring 2 wide, and layer 2 or higher fills the circle.
                if (imageLayer >= 2)
                {
                    g.FillEllipse(color, circle);
                }
                else
                {
                    g.DrawEllipse(_visitor.GdiObjectCache.GetPen("__breakpoint", 2f), circle);
                }
                if (imageLayer >= 3)
                {
                    // Inflating by minus a quarter of the size on each side halves the diameter.
                    // For size 20, the centre is 10 by 10, inset by 5.
                    var centre = RectangleF.Inflate(circle, -size / 4, -size / 4);
                    g.FillEllipse(_visitor.GdiObjectCache.GetBrush("__breakpointhit"), centre);
                }
            });
        }
    }
}
