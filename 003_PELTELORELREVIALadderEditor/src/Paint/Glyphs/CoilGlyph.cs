/*
 * Coil glyph on a 24x24 base: two closed, mirror-image outlines, one spanning x from -12 to -4 and
 * the other from 4 to 12, both with y from -10 to 10, leaving the middle open.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class CoilGlyph : AbstractGlyph
    {
        public override bool PreferSmoothing
        {
            get { return false; }
        }

        protected override SizeF BaseSize
        {
            get { return new SizeF(24, 24); }
        }

        protected override void SetupPath(GraphicsPath path)
        {
            path.AddLines(new PointF[]
            {
                new PointF(-12, 6),
                new PointF(-12, -6),
                new PointF(-8, -10),
                new PointF(-4, -10),
                new PointF(-8, -6),
                new PointF(-8, 6),
                new PointF(-4, 10),
                new PointF(-8, 10),
            });
            // Closing here ends the left outline, so the right one starts a separate figure
            // instead of being joined to it by a line.
            path.CloseFigure();

            path.AddLines(new PointF[]
            {
                new PointF(12, 6),
                new PointF(12, -6),
                new PointF(8, -10),
                new PointF(4, -10),
                new PointF(8, -6),
                new PointF(8, 6),
                new PointF(4, 10),
                new PointF(8, 10),
            });
            path.CloseFigure();
        }
    }
}
