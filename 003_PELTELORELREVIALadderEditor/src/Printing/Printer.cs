using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ELREVIA.LadderEditor.Controls;
using PELTELOR.ELREVIA.LadderEditor.Paint;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObjectAP;

namespace PELTELOR.ELREVIA.LadderEditor.Printing
{
    /// <summary>
    /// Prints a layout of the LD object with the print painter: the layout is shrunk to the page
    /// width, and its height is cut into pages.
    /// </summary>
    internal sealed class Printer : IPrintPainterEx
    {
        private readonly ILadderImplementationObject _implObject;
        private readonly LadderControl _control;
        private readonly ILayoutElementBase _layout;

        internal Printer(ILadderImplementationObject implObject, LadderControl control, ILayoutElementBase layout)
        {
            _implObject = implObject;
            _control = control;
            _layout = layout;
        }

        public bool PaintPage(Graphics g, Rectangle bounds, int nPage)
        {
            if (_layout == null || _layout.Width <= 0 || bounds.Width <= 0 || bounds.Height <= 0)
                return false;
            // The print painter shrinks a layout wider than the page to the page width; each page
            // then shows the page height in that scale.
            float scale = Math.Min(1f, bounds.Width / _layout.Width);
            float pageHeight = bounds.Height / scale;
            var state = g.Save();
            try
            {
                g.TranslateTransform(bounds.X, bounds.Y);
                g.SetClip(new Rectangle(Point.Empty, bounds.Size));
                var scroll = new Point(0, -(int)(nPage * pageHeight));
                using (var visitor = new PaintVisitor(_implObject.DataModel, g, _control.Font, scroll, bounds.Size, _control,
                    (v, graphics, font) => new PrintPainter(v, graphics, font)))
                {
                    _layout.Accept(visitor);
                }
            }
            finally
            {
                g.Restore(state);
            }
            return (nPage + 1) * pageHeight < _layout.Height;
        }
    }
}
