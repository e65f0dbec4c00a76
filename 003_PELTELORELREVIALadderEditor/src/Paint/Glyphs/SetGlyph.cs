/*
 * Open stroked curve in a 4x4 box. From the top right it runs through a half-circle bulging left
 * down to the center, then one bulging right down to the bottom, and ends at the bottom left.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class SetGlyph : AbstractGlyph
    {
        public override bool PreferSmoothing
        {
            get { return true; }
        }

        protected override SizeF BaseSize
        {
            get { return new SizeF(4, 4); }
        }

        protected override void SetupPath(GraphicsPath path)
        {
            path.AddLine(1, -2, 0, -2);
            path.AddArc(-1, -2, 2, 2, 270, -180);
            path.AddArc(-1, 0, 2, 2, 270, 180);
            path.AddLine(0, 2, -1, 2);
        }
    }
}
