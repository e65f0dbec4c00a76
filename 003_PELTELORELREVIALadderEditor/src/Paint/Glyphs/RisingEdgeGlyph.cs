using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    /// <summary>
    /// An open step line from lower left to upper right, the mirror of the falling edge. It shows
    /// only when stroked.
    /// </summary>
    internal sealed class RisingEdgeGlyph : AbstractGlyph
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
                new PointF(-1, 1),
                new PointF(0, 1),
                new PointF(0, -1),
                new PointF(1, -1),
            });
        }
    }
}
