/*
 * Single open diagonal from the bottom-left to the top-right corner of a 2x2 box, since y grows
 * downward in GDI+.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class NegationSlashGlyph : AbstractGlyph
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
            path.AddLine(-1, 1, 1, -1);
        }
    }
}
