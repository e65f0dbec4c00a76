/*
 * Open step in a 2x2 box that runs along the top to the middle, drops to the bottom, then runs to
 * the right edge, since y grows downward in GDI+.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class FallingEdgeGlyph : AbstractGlyph
    {
        public override bool PreferSmoothing
        {
            get { return false; }
        }

        protected override SizeF BaseSize
        {
            get { return new SizeF(2, 2); }
        }

        protected override void SetupPath(GraphicsPath path)
        {
            path.AddLines(new PointF[]
            {
                new PointF(-1, -1),
                new PointF(0, -1),
                new PointF(0, 1),
                new PointF(1, 1),
            });
        }
    }
}
