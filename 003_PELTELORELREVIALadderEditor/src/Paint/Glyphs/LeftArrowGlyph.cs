/*
 * Closed triangle in a 2x2 box whose tip is at the middle of the left edge and whose base spans
 * the full right edge, giving a left-pointing arrowhead.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class LeftArrowGlyph : AbstractGlyph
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
                new PointF(-1, 0),
                new PointF(1, -1),
                new PointF(1, 1),
            });
            path.CloseFigure();
        }
    }
}
