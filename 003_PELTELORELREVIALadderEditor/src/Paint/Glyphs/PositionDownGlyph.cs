/*
 * Closed triangle pointing down: its base lies on the horizontal center line and its tip is at the
 * bottom middle, so it fills only the lower half of the 2x2 box.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class PositionDownGlyph : AbstractGlyph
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
                new PointF(0, 1),
                new PointF(1, 0),
            });
            path.CloseFigure();
        }
    }
}
