using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ELREVIA.LadderEditor.Controls {
    /// <summary>
    /// The helpers that sit on the editor surface beside the diagram: zoom and message indication.
    /// The IDE's option page for the editor is not part of this product, so no option button is
    /// shown.
    /// </summary>
    public sealed class ControlExtensionsHandler {
        internal ZoomHandler ZoomHandler { get; set; }

        internal MessageIndicationController MessageIndicationController { get; set; }

        internal bool OptionButtonVisible => false;

        internal Rectangle OptionButtonBounds => Rectangle.Empty;

        internal void PaintOptionButton(PaintEventArgs e) {
        }

        internal void OpenOptionsPage() {
        }
    }
}
