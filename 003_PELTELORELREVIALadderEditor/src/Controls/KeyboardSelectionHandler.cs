/*
 * Turns an arrow key press into the path of the element to select next, asking the layout service
 * for the neighbour of the primary selected element in the editor whose id was stored. SetEditorId
 * has to run before Navigate, since until then the queries carry an empty editor id. Navigate
 * returns a one-element array or null, and reports through handled whether the key was consumed.
 */
using System.Windows.Forms;

using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderEditor.Controls {
    /// <summary>
    /// Moves the selection with the arrow keys along the navigation the layout registered; Shift
    /// keeps the current selection, so the selection grows.
    /// </summary>
    internal sealed class KeyboardSelectionHandler {
        /// <summary>
        /// Passed as EditorId in every navigation query; stays empty until SetEditorId is called.
        /// </summary>
        private string _editorId = string.Empty;

        internal void SetEditorId(string editorId) {
            _editorId = editorId;
        }

        internal ILadderPath[] Navigate(LadderEditor editor, ILayoutElementBase layout, ILayoutElementBase primarySelectedElement, Keys keyData,
            out bool handled, out bool keepCurrentSelection) {
            // Shift is read from the modifier bits before they are masked off, so Shift+Left still
            // maps to Left below.
            keepCurrentSelection = (keyData & Keys.Shift) != 0;
            var direction = GetDirection(keyData & Keys.KeyCode);
            // Only plain or Shift arrows count: with Control or Alt held, or any other key,
            // handled is false and null comes back. Example: Keys.Shift | Keys.Down gives handled
            // true and keepCurrentSelection true.
            handled = direction != NavigationDirection.None && (keyData & (Keys.Control | Keys.Alt)) == 0;
            // When handled is true but there is no layout or no selected path, the key is still
            // consumed, yet null leaves the selection as it is.
            if (!handled || layout == null || primarySelectedElement?.Path == null) {
                return null;
            }
            var navigationParams = new NavigationParams {
                CurrentPath = primarySelectedElement.Path,
                NavDirection = direction,
                EditorId = _editorId,
                SwitchToParent = false,
            };
            // The identification model lets the layout service resolve the current path to the
            // model object it navigates from.
            var identificationModel = editor.GetImplementationObject(false).IdentificationModel;
            var next = APEnvironment.LayoutService.GetPathOfNextNavigationElement(identificationModel,
                navigationParams, out ILadderPath defaultElementPath, out bool _, out bool boundsReached);
            if (next == null || boundsReached) {
                // At the bounds of the element's own navigation, the step leaves it through its parent.
                navigationParams.SwitchToParent = true;
                // The outer result replaces the first one only when it finds an element; otherwise
                // next and its default path stay as the first query left them.
                var outer = APEnvironment.LayoutService.GetPathOfNextNavigationElement(identificationModel,
                    navigationParams, out ILadderPath outerDefault, out bool _, out bool _);
                if (outer != null) {
                    next = outer;
                    defaultElementPath = outerDefault;
                }
            }
            // A found neighbour wins over the default element path; when both are null the caller
            // gets null.
            var path = next ?? defaultElementPath;
            return path == null ? null : new[] { path };
        }

        private static NavigationDirection GetDirection(Keys key) {
            switch (key) {
                case Keys.Left: return NavigationDirection.Left;
                case Keys.Right: return NavigationDirection.Right;
                case Keys.Up: return NavigationDirection.Up;
                case Keys.Down: return NavigationDirection.Down;
                default: return NavigationDirection.None;
            }
        }
    }
}
