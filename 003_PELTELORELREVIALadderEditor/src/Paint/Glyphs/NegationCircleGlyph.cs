/*
 * Circle filling its 2x2 base box, with smoothing preferred for the curve. The Size returned by
 * BaseSize converts implicitly to SizeF.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class NegationCircleGlyph : AbstractGlyph
    {
        public override bool PreferSmoothing
        {
            get { return true; }
        }

        protected override SizeF BaseSize
        {
            get { return new Size(2, 2); }
        }

        protected override void SetupPath(GraphicsPath path)
        {
            path.AddEllipse(-1, -1, 2, 2);
        }
    }
}
