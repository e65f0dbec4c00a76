/*
 * Contact glyph on a 24x24 base: two 4x20 rectangles at the left and right edges, at x -12..-8 and
 * 8..12. They span 20 of the 24 height units, so a margin remains above and below.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ELREVIA.LadderEditor.Paint.Glyphs
{
    internal sealed class ContactGlyph : AbstractGlyph
    {
        public override bool PreferSmoothing
        {
            get { return false; }
        }

        protected override SizeF BaseSize
        {
            get { return new SizeF(24, 24); }
        }

        protected override void SetupPath(GraphicsPath path)
        {
            var left = new RectangleF(-12, -10, 4, 20);
            var right = new RectangleF(8, -10, 4, 20);

            path.AddRectangle(left);
            path.AddRectangle(right);
        }
    }
}
