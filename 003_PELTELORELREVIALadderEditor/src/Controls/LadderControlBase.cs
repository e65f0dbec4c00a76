using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using PELTELOR.ELREVIA.LadderEditor.Monitoring;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderEditor.Controls {
    /// <summary>
    /// The scrolling and zooming surface of the LD editor: it holds the model and its layout, the
    /// selection and the hovered element, and maps between mouse and layout coordinates. A point
    /// of the layout is drawn at ZoomFactor * (AutoScrollPosition + point).
    /// </summary>
    public abstract class LadderControlBase : UserControl {
        protected Dictionary<ILayoutElementBase, PointF> _selectedElements;
        protected Control _focusControl;
        protected InlineEditState _focusState;
        protected ControlExtensionsHandler _controlExtensionsHandler;
        protected LadderDataModel _dataModel;
        protected ILayoutElementBase _layout;
        protected ILayoutElementBase _hoveredElement;

        protected LadderControlBase() {
            AutoScroll = true;
        }

        internal ZoomHandler ZoomHandler => _controlExtensionsHandler.ZoomHandler;

        internal ILayoutElementBase CurrentLayout => _layout;

        internal LadderDataModel CurrentDM => _dataModel;

        internal abstract InlineMonitoring InlineMonitoring { get; set; }

        internal abstract ILayoutElementBase[] SelectedElements();

        internal abstract ILayoutElementBase PrimarySelectedElement(out PointF locationInfo);

        internal abstract bool GetEditorStateShowPositionMarkerForPath(ILadderPath path);

        internal abstract bool GetEditorStateShowBookmarksForPath(ILadderPath path);

        internal abstract ILayoutElementBase HoveredElement { get; }

        internal abstract Image GetBlockImage(ILadderPath path, bool outCommented);

        /// <summary>
        /// The scroll range covers the zoomed layout, so its right and bottom edges can be scrolled
        /// into view.
        /// </summary>
        internal void UpdateAutoScroll() {
            if (_layout == null) {
                AutoScrollMinSize = Size.Empty;
                return;
            }
            float zoom = ZoomHandler.ZoomFactor;
            var visible = ClientSize;
            AutoScrollMinSize = new Size(
                (int)(_layout.Width + visible.Width * (1 - 1 / zoom) + 1),
                (int)(_layout.Height + visible.Height * (1 - 1 / zoom) + 1));
        }

        /// <summary>
        /// Scrolls the primary selected element into view.
        /// </summary>
        internal void UpdateSelectionFocus() {
            var element = PrimarySelectedElement(out PointF location);
            if (element == null || !_selectedElements.ContainsKey(element)) {
                return;
            }
            float zoom = ZoomHandler.ZoomFactor;
            var visibleWidth = ClientSize.Width / zoom;
            var visibleHeight = ClientSize.Height / zoom;
            float left = -AutoScrollPosition.X;
            float top = -AutoScrollPosition.Y;
            if (location.X < left || location.X + element.Width > left + visibleWidth) {
                left = location.X;
            }
            if (location.Y < top || location.Y + element.Height > top + visibleHeight) {
                top = location.Y;
            }
            AutoScrollPosition = new Point((int)left, (int)top);
            _focusControl?.Focus();
        }

        /// <summary>
        /// Finds the innermost element with a path under the mouse. With withAbsolutePosition the
        /// absolute layout position of that element is handed out; otherwise both are 0.
        /// </summary>
        internal ILayoutElementBase GetElementFromMousePosition(MouseEventArgs e, bool withAbsolutePosition, out float absX, out float absY) {
            absX = 0;
            absY = 0;
            if (_layout == null) {
                return null;
            }
            var point = ZoomHandler.PointFToLayout(new PointF(e.X, e.Y));
            var hits = APEnvironment.LayoutService.FindAbsolute(_layout, point.X - AutoScrollPosition.X, point.Y - AutoScrollPosition.Y,
                out float x, out float y);
            var element = hits.FirstOrDefault();
            if (element != null && withAbsolutePosition) {
                absX = x;
                absY = y;
            }
            return element;
        }
    }
}
