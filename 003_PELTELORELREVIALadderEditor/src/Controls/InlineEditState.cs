using System.Drawing;

namespace PELTELOR.ELREVIA.LadderEditor.Controls {
    /// <summary>
    /// The display rectangle an inline edit started from, to scroll back to once it ends.
    /// </summary>
    public sealed class InlineEditState {
        internal bool ShouldRestore { get; set; }

        internal Rectangle CurrentDisplayRectangle { get; set; }
    }
}
