using System.Drawing;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    /// <summary>
    /// Painter for the editor on screen; the base painter already does the screen painting.
    /// </summary>
    internal sealed class ScreenPainter : BasePainter
    {
        public ScreenPainter(PaintVisitor visitor, Graphics g, Font font) : base(visitor, g, font)
        {
        }
    }
}
