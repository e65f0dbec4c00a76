/*
 * Open stroked outline in a 4x4 box that uses x only from -1 to 1. It draws a left upright, a
 * half-circle bulging right from the upright's top to the center, and a diagonal to the bottom
 * right. GDI+ joins the consecutive segments.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class ResetGlyph : AbstractGlyph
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
            path.AddLine(-1, 2, -1, -2);
            path.AddLine(-1, -2, 0, -2);
            path.AddArc(-1, -2, 2, 2, 270, 180);
            path.AddLine(0, 0, -1, 0);
            path.AddLine(0, 0, 1, 2);
        }
    }
}
