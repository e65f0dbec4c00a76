/*
 * Closed diamond touching the middle of each side of its 1.5x1.5 base. Scaled by height, a 12-high
 * rect gives a scale of 8 and a 12x12 diamond centered in the rect.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class PositionPointGlyph : AbstractGlyph
    {
        public override bool PreferSmoothing
        {
            get { return false; }
        }

        protected override SizeF BaseSize
        {
            get { return new SizeF(1.5f, 1.5f); }
        }

        protected override void SetupPath(GraphicsPath path)
        {
            path.AddLines(new PointF[]
            {
                new PointF(-.75f, 0),
                new PointF(0, -.75f),
                new PointF(.75f, 0),
                new PointF(0, .75f),
            });
            path.CloseFigure();
        }
    }
}
