using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ELREVIA.LadderEditor.Controls;
using PELTELOR.ELREVIA.LadderEditor.Paint;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObjectAP;

namespace PELTELOR.ELREVIA.LadderEditor.Printing
{
    /// <summary>
    /// Prints a layout of the LD object with the print painter: the layout is shrunk to the page
    /// width, and its height is cut into pages between networks.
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
            // then shows the page height in that scale, from the top of a network on.
            float scale = Math.Min(1f, bounds.Width / _layout.Width);
            var starts = GetPageStarts(bounds.Height / scale);
            if (nPage >= starts.Count)
                return false;
            float end = nPage + 1 < starts.Count ? starts[nPage + 1] : _layout.Height;
            var state = g.Save();
            try
            {
                g.TranslateTransform(bounds.X, bounds.Y);
                g.SetClip(new RectangleF(0, 0, bounds.Width, Math.Min(bounds.Height, (end - starts[nPage]) * scale)));
                var scroll = new Point(0, -(int)starts[nPage]);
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
            return nPage + 1 < starts.Count;
        }

        /// <summary>
        /// Where each page starts in the layout: a network that does not fit on the rest of a page
        /// starts the next one, unless it is taller than a page, which then holds as much as fits.
        /// </summary>
        private List<float> GetPageStarts(float pageHeight)
        {
            var starts = new List<float> { 0 };
            var networks = (_layout as IEnumerable<ILayoutElementBase>)?.Where(e => !string.IsNullOrEmpty(e.Path?.NetworkId)).ToArray()
                ?? new ILayoutElementBase[0];
            foreach (var network in networks)
            {
                while (network.Y + network.Height - starts[starts.Count - 1] > pageHeight)
                {
                    float start = starts[starts.Count - 1];
                    starts.Add(network.Y > start ? network.Y : start + pageHeight);
                }
            }
            return starts;
        }
    }
}
