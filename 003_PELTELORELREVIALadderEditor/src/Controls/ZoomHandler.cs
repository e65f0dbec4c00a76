/*
 * Keeps one zoom factor for a control, taken from a fixed list of steps, and derives from it the
 * painting matrix, conversions of points and rectangles, a zoomed font and a small button at the
 * top right. The factor changes only through SetZoom, reached from the context menu or the mouse
 * wheel; SetZoom invalidates the control, and the matrix catches up when UpdateMatrices is next
 * called.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PELTELOR.ELREVIA.LadderEditor.Controls {
    /// <summary>
    /// Zooms the diagram of a control: the factor, the matrix that paints with it, the conversion
    /// of points between layout and control, and a button that shows the factor and resets it.
    /// </summary>
    public sealed class ZoomHandler {
        /// <summary>
        /// The only factors the menu and wheel can set, in ascending order; the wheel moves to the
        /// neighbouring entry, so the order matters.
        /// </summary>
        private static readonly float[] s_steps = { 0.25f, 0.5f, 0.75f, 1f, 1.25f, 1.5f, 2f, 3f, 4f };
        private const int ButtonWidth = 48;
        private const int ButtonHeight = 20;

        private readonly Control _control;
        /// <summary>
        /// NaN equals no float, so the first UpdateMatrices call always builds a matrix.
        /// </summary>
        private float _matrixZoom = float.NaN;

        public ZoomHandler(Control control) {
            _control = control;
        }

        internal float ZoomFactor { get; private set; } = 1f;

        internal Matrix MatrixTransformMatrix { get; private set; } = new Matrix();

        /// <summary>
        /// Rebuilds the matrix when the factor changed since the last call; wasValid tells whether
        /// the old matrix still fitted.
        /// </summary>
        internal void UpdateMatrices(out bool wasValid) {
            // Exact float comparison holds because the factor is only ever 1 or a value copied
            // from s_steps.
            wasValid = _matrixZoom == ZoomFactor;
            if (!wasValid) {
                // A pure scale with no offset: a point (x, y) is drawn at (ZoomFactor * x,
                // ZoomFactor * y).
                MatrixTransformMatrix = new Matrix(ZoomFactor, 0, 0, ZoomFactor, 0, 0);
                _matrixZoom = ZoomFactor;
            }
        }

        internal bool ZoomButtonVisible => ZoomFactor != 1f;

        /// <summary>
        /// Anchored 4 pixels from the right and top edges: with a client width of 500 the button
        /// spans x 448 to 496.
        /// </summary>
        internal Rectangle ZoomButtonBounds => ZoomButtonVisible
            ? new Rectangle(_control.ClientSize.Width - ButtonWidth - 4, 4, ButtonWidth, ButtonHeight)
            : Rectangle.Empty;

        internal void PaintZoomButton(PaintEventArgs e) {
            var bounds = ZoomButtonBounds;
            e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds);
            // The percentage is rounded to a whole number, so 0.75 shows as 75%.
            TextRenderer.DrawText(e.Graphics, $"{ZoomFactor * 100:0}%", _control.Font, bounds, SystemColors.ControlText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        internal void ShowZoomContextMenu(Point location) {
            var menu = new ContextMenuStrip();
            foreach (var step in s_steps) {
                // Since the factor always comes from s_steps, exactly one item is checked.
                var item = new ToolStripMenuItem($"{step * 100:0}%") { Checked = step == ZoomFactor };
                // The foreach variable is captured fresh on each iteration, so each item sets its
                // own step.
                item.Click += (sender, args) => SetZoom(step);
                menu.Items.Add(item);
            }
            menu.Show(_control, location);
        }

        internal PointF PointFToControl(PointF point) {
            return new PointF(point.X * ZoomFactor, point.Y * ZoomFactor);
        }

        /// <summary>
        /// Inverse of PointFToControl: at zoom 2, control point (100, 40) maps to layout (50, 20).
        /// </summary>
        internal PointF PointFToLayout(PointF point) {
            return new PointF(point.X / ZoomFactor, point.Y / ZoomFactor);
        }

        internal RectangleF RectangleFToControl(RectangleF rect) {
            return new RectangleF(rect.X * ZoomFactor, rect.Y * ZoomFactor, rect.Width * ZoomFactor, rect.Height * ZoomFactor);
        }

        /// <summary>
        /// 1 zooms in, -1 out, 0 leaves the zoom.
        /// </summary>
        internal int GetZoomDirection(MouseEventArgs e) {
            // Only the sign of the wheel delta counts, so a large delta still moves a single step.
            return Math.Sign(e.Delta);
        }

        internal void ZoomByMouseWheel(int direction) {
            // A factor missing from the list is treated as 1 before stepping.
            var index = Array.IndexOf(s_steps, ZoomFactor);
            if (index < 0) {
                index = Array.IndexOf(s_steps, 1f);
            }
            // The new index is clamped to the list: at 4, the last step, zooming in stays at 4;
            // from 1 at index 3, direction -1 gives 0.75.
            SetZoom(s_steps[Math.Max(0, Math.Min(s_steps.Length - 1, index + direction))]);
        }

        internal Font GetZoomFont(Font font) {
            // Each call creates a new Font, which the caller then owns; at zoom 1.5 a 10 pt font
            // becomes 15 pt.
            return new Font(font.FontFamily, font.Size * ZoomFactor, font.Style);
        }

        private void SetZoom(float factor) {
            ZoomFactor = factor;
            // Invalidating only schedules a repaint; the matrix stays at the old factor until
            // UpdateMatrices is called.
            _control.Invalidate();
        }
    }
}
