/*
 * Closed rectangle filling a 2x1.5 base. Because CreatePath scales by height, its width is 4/3 of
 * the target height: a 12-high rect gives a scale of 8 and a 16-wide glyph.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class PositionLastGlyph : AbstractGlyph
    {
        public override bool PreferSmoothing
        {
            get { return false; }
        }

        protected override SizeF BaseSize
        {
            get { return new SizeF(2, 1.5f); }
        }

        protected override void SetupPath(GraphicsPath path)
        {
            path.AddLines(new PointF[]
            {
                new PointF(-1, -.75f),
                new PointF(1, -.75f),
                new PointF(1, .75f),
                new PointF(-1, .75f),
            });
            path.CloseFigure();
        }
    }
}
