/*
 * Draws a ladder diagram layout inside a scrollable, zoomable control and turns mouse, wheel and
 * keyboard input into hover tracking, selection, inline text editing, zooming and message
 * tooltips. SetDataModelAndLayout supplies the model and layout. OnPaint walks the layout with a
 * PaintVisitor under the zoom transform, and input handlers resolve the element under the pointer
 * and route selection changes through ModifySelectedItems, which raises SelectedElementsChanged.
 * SetSelectedPaths and GetSelectedElementPaths map between layout paths that carry a part and
 * identification-model paths. InitializeParent must run before hover, selection or keyboard
 * handling, because they all call into the parent editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using PELTELOR.ELREVIA.LadderEditor.Monitoring;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.LadderObjectAP;
using PELTELOR.ELREVIA.LadderEditor.Paint;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Bookmarks;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ELREVIA.LadderEditor.Controls {
    /// <summary>
    /// Holds the selection as a dictionary from layout element to its absolute layout position.
    /// Several elements may share one ladder path.
    /// </summary>
    public class LadderControl : LadderControlBase {

        /// <summary>
        /// Records the last element that passed through ModifySelectedItems, with its absolute
        /// position. PrimarySelectedElement reads it. ClearSelectedItems does not reset it, so it
        /// can name an element that is no longer in _selectedElements.
        /// </summary>
        private Tuple<ILayoutElementBase, PointF> _primaryElement;

        private LadderEditor _parentEditor;

        internal InlineEditor InlineEditor { get; private set; }

        private readonly KeyboardSelectionHandler _keyboardSelectionHandler;

        private IContainer components;

        /// <summary>
        /// Holds the network IDs collected during the most recent paint. It starts empty, so
        /// GetVisibleNetworkIDs returns an empty array rather than null before the first paint.
        /// </summary>
        private string[] _visibleNWs = new string[0];
        /// <summary>
        /// Holds the area, in control coordinates, of the element whose message tooltip is showing.
        /// OnMouseMove keeps the tooltip while the pointer stays inside it. Empty means no tooltip
        /// area.
        /// </summary>
        private RectangleF _toolTipRectangle = Rectangle.Empty;

        /// <summary>
        /// These style flags make all drawing happen in OnPaint into a double buffer. This avoids
        /// background erase flicker on the frequent invalidations caused by hover and scrolling.
        /// </summary>
        public LadderControl() {
            InitializeComponent();

            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);

            _selectedElements = new Dictionary<ILayoutElementBase, PointF>();

            InlineEditor = new InlineEditor(this);
            _keyboardSelectionHandler = new KeyboardSelectionHandler();

            _focusControl = new Control(this, "__focuscontrol__") { Visible = false };

            _focusState = new InlineEditState();

            _controlExtensionsHandler = new ControlExtensionsHandler();

            _controlExtensionsHandler.ZoomHandler = new ZoomHandler(this);
            // The zoom matrices are built once here so they exist before the first paint. The
            // returned flag is not used.
            _controlExtensionsHandler.ZoomHandler.UpdateMatrices(out bool done);
        }

        /// <summary>
        /// Must be called before any mouse hover, selection or keyboard navigation, since those
        /// dereference _parentEditor. It also hands the editor's message indication controller to
        /// the extensions handler, which ProcessMouseHover queries for tooltips.
        /// </summary>
        public void InitializeParent(LadderEditor parentEditor) {
            _parentEditor = parentEditor;
            _controlExtensionsHandler.MessageIndicationController = parentEditor.MessageIndicationController;
        }
        /// <summary>
        /// Depends on InitializeParent having run, because it reads the editor id through
        /// _parentEditor.
        /// </summary>
        public void ReInitializeKeyboardSelectionHandler() {
            _keyboardSelectionHandler.SetEditorId(_parentEditor._editorId);
        }

        internal LadderEditor MainEditor => _parentEditor;
        internal override InlineMonitoring InlineMonitoring { get; set; }
        internal TextMeasurementService Tms { get; private set; }
        internal void UpdateTextMeasurementService(TextMeasurementService tms) {
            Tms = tms;
        }

        /// <summary>
        /// Replaces model and layout together, recomputes the scroll extents for the new layout and
        /// schedules a repaint. Selection and hover state are left as they are.
        /// </summary>
        public void SetDataModelAndLayout(LadderDataModel dataModel, ILayoutElementBase layout) {
            _dataModel = dataModel;
            _layout = layout;
            UpdateAutoScroll();

            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            // The matrices are refreshed on every paint so a zoom change made since the last paint
            // takes effect. The validity flag is ignored.
            ZoomHandler.UpdateMatrices(out bool wasValid);

            UpdateAutoScroll();

            // The original transform is restored after the layout is drawn. This lets the zoom and
            // option buttons below paint in plain, unzoomed control coordinates.
            var savedMatrix = e.Graphics.Transform;
            e.Graphics.Transform = ZoomHandler.MatrixTransformMatrix;

            // A null layout paints nothing, but the visitor is still created and disposed.
            using (var visitor = new PaintVisitor(_dataModel, e.Graphics, Font, AutoScrollPosition, Size, this)) {
                _layout?.Accept(visitor);

                // Both path lists are ordered by the X coordinate of their first point. For
                // example, paths starting at x=120 and x=40 are scheduled with the x=40 path
                // first.
                visitor.PaintedPaths.Sort((p1, p2) => p1.PathPoints.First().X.CompareTo(p2.PathPoints.First().X));
                visitor.ParallelPaths.Sort((p1, p2) => p1.PathPoints.First().X.CompareTo(p2.PathPoints.First().X));

                // Each painted path is handed back for late painting, flagged by whether the
                // visitor also reported it as a parallel path.
                foreach (var path in visitor.PaintedPaths) {
                    bool isParallelPath = visitor.ParallelPaths.Contains(path);
                    visitor.ScheduleLatePaint(path, isParallelPath);
                }

                // The visible network IDs are cached here, so GetVisibleNetworkIDs reflects only
                // what the last paint saw.
                _visibleNWs = visitor.GetCurrentlyVisibleNetworks();
            }

            e.Graphics.Transform = savedMatrix;

            if (ZoomHandler.ZoomButtonVisible) {
                ZoomHandler.PaintZoomButton(e);
            }

            if (_controlExtensionsHandler.OptionButtonVisible) {
                _controlExtensionsHandler.PaintOptionButton(e);
            }
        }

        /// <summary>
        /// Hover is updated first, and that may show a tooltip and set _toolTipRectangle in this
        /// same call. The tooltip is hidden only once the pointer leaves that rectangle.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            UpdatedHoveredElement(e);

            if (!_toolTipRectangle.IsEmpty && _toolTipRectangle.Contains(e.X, e.Y)) {
                return;
            }
            MainEditor.HideTooltip();
            _toolTipRectangle = Rectangle.Empty;
        }

        /// <summary>
        /// The zoom button and then the option button take priority and consume the click. Only
        /// clicks outside both reach element selection, the context menu or inline editing.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);

            var mouse = new Point(e.X, e.Y);
            if (ZoomHandler.ZoomButtonBounds.Contains(mouse)) {
                ZoomHandler.ShowZoomContextMenu(mouse);
                return;
            }

            if (_controlExtensionsHandler.OptionButtonBounds.Contains(mouse)) {
                _controlExtensionsHandler.OpenOptionsPage();
                return;
            }

            // The element is resolved with absolute layout coordinates. UpdateMouseSelection runs
            // for every button, so a right click selects before the context menu opens.
            var element = GetElementFromMousePosition(e, true, out float absX, out float absY);
            UpdateMouseSelection(element, absX, absY);

            if (e.Button == MouseButtons.Right) {
                // show ContextMenu
                APEnvironment.Engine.Frame.DisplayContextMenu(Guid.Empty, null, null, this, mouse);
            }
            else if (e.Button == MouseButtons.Left && e.Clicks > 1 && SelectedElements().Count() == 1) {
                // Layout coordinates are shifted by the scroll offset, then mapped through the
                // zoom. For example, absX 200 with AutoScrollPosition.X of -50 (negative when
                // scrolled) gives 150 before zoom mapping.
                var point = ZoomHandler.PointFToControl(new PointF(absX + AutoScrollPosition.X, absY + AutoScrollPosition.Y));
                // The '\0' character means editing starts without an initial typed character.
                EnterInlineTextEdit(element, '\0', point);
            }
        }

        /// <summary>
        /// Focus is taken first so later key events reach this control. An element with a path part
        /// other than a jump target, an element with an empty path, or one marked
        /// container-selectable goes through ModifySelectedItems. A jump target part selects its
        /// jump box instead. Anything else, including a click on empty space, clears the selection.
        /// </summary>
        private void UpdateMouseSelection(ILayoutElementBase element, float absX, float absY) {
            Focus();

            if (element != null) {
                bool emptyPath = element.Path.Part == LadderPathPart.None && element.Path.ElementPath.Length == 0;
                bool jumpLabel = element.Path.Part == LadderPathPart.JumpTarget || element.Path.Part == LadderPathPart.JumpTarget;
                bool isJumpBox = element.Path.Part == LadderPathPart.None;

                if ((element.Path.Part != LadderPathPart.None && !jumpLabel && !isJumpBox) || emptyPath || element.RenderingAttributes.ContainsKey(
                    GraphicalElement.ContainerSelectable)) {
                    // Passed as multiSelection. Clicking an element that is already selected,
                    // while more than one part-stripped path is selected, keeps the whole
                    // selection instead of replacing it. For example, with three blocks selected,
                    // a plain click on one of them leaves all three selected.
                    bool canDrag = _selectedElements.ContainsKey(element) && GetSelectedElementPaths(true).Length > 1;

                    var position = new PointF(absX, absY);
                    ModifySelectedItems(element, position, canDrag, false, false);
                }
                else if (jumpLabel) {
                    // If it was a JumpLabel part we still select and scroll to corresponding Jump box element
                    var path = element.Path.WithoutPart().GetParent().WithPart(LadderPathPart.BlockBitmap);

                    var pathsToSelect = new[] { path };
                    // Path is being converted to proper element inside of this method
                    SetSelectedPaths(pathsToSelect, false, ModifierKeys.HasFlag(Keys.Control));
                }
                else {
                    // A hit element whose path part is None and that is neither root nor
                    // container-selectable ends up here and clears the selection.
                    ClearSelectedItems();
                }
            }
            else {
                ClearSelectedItems();
            }

            Invalidate();
        }

        public event EventHandler<LayoutElementEventArgs> HoveredElementChanged;
        public event EventHandler<LayoutElementCollectionEventArgs> SelectedElementsChanged;

        /// <summary>
        /// Listeners receive an empty collection. _primaryElement is left unchanged.
        /// </summary>
        internal void ClearSelectedItems() {
            _selectedElements.Clear();
            SelectedElementsChanged?.Invoke(this, new LayoutElementCollectionEventArgs(Array.Empty<ILayoutElementBase>()));
        }

        /// <summary>
        /// The element is resolved with the second argument false, unlike the click path. Cursor,
        /// event and repaint change only when the hovered element changes by reference, but the
        /// message check below runs on every move.
        /// </summary>
        internal void UpdatedHoveredElement(MouseEventArgs e) {
            var hoveredElement = GetElementFromMousePosition(e, false, out float _, out float _);

            if (!ReferenceEquals(_hoveredElement, hoveredElement)) {
                _hoveredElement = hoveredElement;
                Cursor = _hoveredElement != null ? Cursors.Hand : Cursors.Arrow;
                HoveredElementChanged?.Invoke(this, new LayoutElementEventArgs(hoveredElement));
                Invalidate();
            }

            ProcessMouseHover(hoveredElement, e);
        }

        /// <summary>
        /// The hovered path is sanitized and mapped to an identification-model position id. Message
        /// indications with that item id are collected, and if any exist, a tooltip is shown at the
        /// element's on-screen rectangle. Any exception ends the method without a tooltip. The
        /// finally block empties _toolTipRectangle whenever no messages were found, including the
        /// early return.
        /// </summary>
        private void ProcessMouseHover(ILayoutElementBase element, MouseEventArgs e) {
            bool messagesFound = false;
            try {
                var path = MessageIndicationController.SanitizePathForMessageIndication(element?.Path,
                    out bool ignoreIndication, out bool isJumpLabel);
                if (ignoreIndication) {
                    return;
                }

                // Check messages
                var toolTipText = string.Empty;

                var implObject = _parentEditor.GetImplementationObject();
                var o = implObject.IdentificationModel.GetObject(path);
                var id = implObject.IdentificationModel.GetPositionId(o);

                var mi = _controlExtensionsHandler?.MessageIndicationController?.GetMessageIndications(
                    (messageIndication) => {
                        return messageIndication.ItemId == id;
                    });
                if (mi != null && mi.Any()) {
                    toolTipText = GetIndicationMessage(mi, isJumpLabel);

                    // The element is looked up again with absolute coordinates to get its
                    // position. Its width and height size the tooltip area, and that area is
                    // converted from scrolled layout space to control space.
                    var currentElement = GetElementFromMousePosition(e, true, out float absX, out float absY);
                    _toolTipRectangle = ZoomHandler.RectangleFToControl(new RectangleF(absX + AutoScrollPosition.X, absY + AutoScrollPosition.Y,
                        currentElement.Width, currentElement.Height));
                    messagesFound = true;
                }

                // The tooltip is anchored 16 pixels below the rectangle's bottom-right corner. For
                // example, a rectangle with Right 300 and Bottom 80 places it at (300, 96). With
                // no messages, the text is empty.
                MainEditor.ShowTooltip(toolTipText, (int)_toolTipRectangle.Right, (int)_toolTipRectangle.Bottom + 16);
            }
            catch {
                return;
            }
            finally {
                if (!messagesFound) {
                    _toolTipRectangle = Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// Builds the tooltip text with one line per message text from the first output of
        /// GetMessagesToIndicate. For a jump label, only IMessage4 messages with prefix "C" and
        /// number 118 are considered, and if none exist the result is an empty string.
        /// </summary>
        private string GetIndicationMessage(IEnumerable<MessageIndication> messageIndications, bool isJumpLabel) {
            if (isJumpLabel) {
                var filtered = messageIndications.Where(p => p.Message is IMessage4 m && m.Prefix == "C" && m.Number == 118);
                if (!filtered.Any()) {
                    return string.Empty;
                }

                MessageIndicationPaintHelper.GetMessagesToIndicate(filtered,
                    out var indicationsOnlyJumpLimitCrossing, out _, out _, out _, out _);

                var builder = new StringBuilder();
                foreach (var i in indicationsOnlyJumpLimitCrossing) {
                    builder.AppendLine(i.Text);
                }
                return builder.ToString();
            }

            MessageIndicationPaintHelper.GetMessagesToIndicate(messageIndications,
                out IEnumerable<MessageIndication> indications, out _, out _, out _, out _);

            var mb = new StringBuilder();
            foreach (var i in indications) {
                mb.AppendLine(i.Text);
            }
            return mb.ToString();
        }

        /// <summary>
        /// Changes a selected element or a range of selected elements by modifing the _selectedElements variable.
        /// This is done by using the Ctrl or the Shift key.
        /// </summary>
        /// <param name="element">The element which was clicked with the Ctrl or Shift key.</param>
        /// <param name="absPosition">The location of the element.</param>
        /// <param name="multiSelection">If the method is called because other things are currently selected.</param>
        /// <param name="moveByKeyboard">True, if the user navigates by keyboard</param>
        /// <param name="updateCurrent">True, if current selection in the editor should be preserved.</param>
        private void ModifySelectedItems(ILayoutElementBase element, PointF absPosition, bool multiSelection, bool moveByKeyboard, bool updateCurrent) {
            // SelectSingleElement clears first only when multiSelection is false.
            // ClearSelectedItems raises its own event, so listeners see an empty selection before
            // the final one raised at the end of this method.
            void SelectSingleElement() {
                if (!multiSelection) {
                    ClearSelectedItems();
                }
                _selectedElements[element] = absPosition;
            }

            void AddToCurrentSelection() {
                _selectedElements[element] = absPosition;
            }

            // Keyboard moves with no modifier select only this element, Shift adds it, and Ctrl
            // alone leaves the set unchanged but still moves the primary element. Mouse clicks
            // with updateCurrent or Ctrl toggle the element; other clicks select only it.
            bool ctrlDown = ModifierKeys.HasFlag(Keys.Control);
            bool shiftDown = ModifierKeys.HasFlag(Keys.Shift);

            if (moveByKeyboard) {
                if (!ctrlDown && !shiftDown) {
                    SelectSingleElement();
                }
                else if (shiftDown) {
                    AddToCurrentSelection();
                }
            }
            else if (updateCurrent) {
                AddOrRemoveFromSelection(element, absPosition);
            }
            else if (ctrlDown) {
                AddOrRemoveFromSelection(element, absPosition);
            }
            else {
                SelectSingleElement();
            }

            // This element is stored as information for focus changes
            _primaryElement = new Tuple<ILayoutElementBase, PointF>(element, absPosition);

            // The event fires once per call, even when the selected set did not change.
            SelectedElementsChanged?.Invoke(this, new LayoutElementCollectionEventArgs(SelectedElements()));
        }

        /// <summary>
        /// Manage the current selection when specific keyboard/mouse events happen.
        /// </summary>
        private void AddOrRemoveFromSelection(ILayoutElementBase element, PointF absPosition) {
            // Be sure to remove all current selection items which have the same path when toggling
            if (_selectedElements.ContainsKey(element)) {
                // Other selected elements with an equal path are also removed, so toggling off one
                // view of a path deselects every view of it. The lazy query is copied into a list
                // first, because removing from the dictionary while enumerating it would fail.
                _selectedElements.Remove(element);
                var itemsToClear = _selectedElements.Where(ele => element.Path.Equals(ele.Key.Path)).Select(ele => ele.Key);

                if (itemsToClear.Any()) {
                    var eleList = new List<ILayoutElementBase>();
                    eleList.AddRange(itemsToClear);

                    for (int i = eleList.Count - 1; i >= 0; i--) {
                        var ele = eleList[i];
                        if (_selectedElements.ContainsKey(ele)) {
                            _selectedElements.Remove(ele);
                        }
                    }
                }
            }
            else {
                // An element not yet selected is added, or its stored position is overwritten when
                // it is already a key.
                _selectedElements[element] = absPosition;
            }
        }

        /// <summary>
        /// Returns a snapshot array, so callers may keep it while the selection changes.
        /// </summary>
        internal override ILayoutElementBase[] SelectedElements() => _selectedElements.Keys.ToArray();

        /// <summary>
        /// With no primary element, the location is PointF.Empty and the result is null.
        /// </summary>
        internal override ILayoutElementBase PrimarySelectedElement(out PointF locationInfo) {
            locationInfo = _primaryElement != null ? _primaryElement.Item2 : PointF.Empty;
            return _primaryElement?.Item1;
        }

        /// <summary>
        /// Replaces or extends the selection from ladder paths. The paths are first expanded with
        /// their special layout forms, then resolved to layout elements through the layout service.
        /// If nothing matches, the previous selection is restored.
        /// </summary>
        internal void SetSelectedPaths(IEnumerable<ILadderPath> pathsToSelect, bool fromKBNavigation = false, bool keepCurrentSelection = false) {
            // A single path replacing a single selection may keep the current part-specific path.
            // A lone null path returns without any change.
            if (!fromKBNavigation && pathsToSelect.Count() == 1 && _selectedElements.Count == 1) {
                var singleNewSelectionPath = pathsToSelect.First();
                if (singleNewSelectionPath == null) { return; }
                pathsToSelect = MaybeOverwriteSelection(pathsToSelect, singleNewSelectionPath);
            }

            // This snapshot is used to restore the selection if none of the requested paths
            // resolve to a layout element.
            var currentSelectedElements = new Dictionary<ILayoutElementBase, PointF>(_selectedElements);
            if (!keepCurrentSelection) {
                ClearSelectedItems();
            }

            pathsToSelect = pathsToSelect.Where((ILadderPath currentPath) => currentPath != null);
            var specialPathsToSelect = new List<ILadderPath>();

            foreach (var path in pathsToSelect) {
                MaybeGetSpecialSelectionPathAndAddToList(_parentEditor.GetImplementationObject(), specialPathsToSelect, path);
            }

            // Original paths stay in the search alongside their mapped forms unless they are equal
            // to one. For example, a block path P is searched both as P and as P with the
            // BlockBitmap part.
            if (specialPathsToSelect.Any()) {
                // concatenate collections
                pathsToSelect = pathsToSelect.Where((ILadderPath currentPath) => !specialPathsToSelect.Contains(currentPath))
                    .Concat(specialPathsToSelect);
            }

            // Find all elements and paths
            foreach (var element in APEnvironment.LayoutService.Find(_layout, pathsToSelect.ToArray(), false,
                out var locSet)) {

                // Only elements whose path equals a requested path and whose location the layout
                // service reported are selected. More than one requested path, or
                // keepCurrentSelection, keeps earlier picks from being cleared.
                if (pathsToSelect.Any(currentPath => element.Path.Equals(currentPath)) && locSet.TryGetValue(element, out var pos)) {

                    ModifySelectedItems(element, new PointF(pos.X, pos.Y),
                        pathsToSelect.Count() > 1 | keepCurrentSelection, fromKBNavigation, false);
                }
            }

            // restore overwritten selections if nothing was selected now
            bool somethingWasReselected = _selectedElements.Any();
            // For example, if every requested path refers to something absent from the layout, the
            // earlier selection comes back unchanged.
            if (!somethingWasReselected) {
                foreach (var currentSelection in currentSelectedElements) {
                    _selectedElements.Add(currentSelection.Key, currentSelection.Value);
                }
            }

            // UpdateSelectionFocus runs before the repaint, so the new selection drives the focus
            // update.
            UpdateSelectionFocus();
            Invalidate();
        }

        /// <summary>
        /// Expects _selectedElements to hold an element, which the caller ensures by checking a
        /// count of one. If the current selection is element E with a part such as
        /// OperandExpression, and the new path is E without a part, E's current part-specific path
        /// is kept.
        /// </summary>
        private IEnumerable<ILadderPath> MaybeOverwriteSelection(IEnumerable<ILadderPath> pathsToSelect, ILadderPath singleNewSelectionPath) {
            var current = _selectedElements.First().Key.Path;
            if (singleNewSelectionPath != null && singleNewSelectionPath.ElementPath.Equals(current.ElementPath) &&
                singleNewSelectionPath.Part == LadderPathPart.None && current.Part != LadderPathPart.None) {
                pathsToSelect = new[] { current };
            }

            return pathsToSelect;
        }

        /// <summary>
        /// A null path leaves the selection untouched. Otherwise the selection is replaced by every
        /// layout element that carries this path.
        /// </summary>
        internal void SetSelectedElement(ILayoutElementBase elementToSelect) {
            if (elementToSelect.Path != null) {
                SetSelectedPaths(new[] { elementToSelect.Path }, fromKBNavigation: false, keepCurrentSelection: false);
            }
        }

        /// <summary>
        /// Gets the EditorState of the specified ILadderPath for the PositionMarkers
        /// </summary>
        internal override bool GetEditorStateShowPositionMarkerForPath(ILadderPath path) {
            if (_parentEditor.ShowPositionMarkers(path)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the EditorState of the specified ILadderPath for the Bookmarks and determines if it needs to
        /// be shown.
        /// </summary>
        internal override bool GetEditorStateShowBookmarksForPath(ILadderPath path) {
            // Bookmarks are looked up only for paths with an empty element path. The lookup uses
            // the path without its part, and any failure while resolving it reports no bookmark.
            if (path == null || path.ElementPath.Length != 0) {
                return false;
            }

            try {
                var identModel = _parentEditor.GetImplementationObject().IdentificationModel;
                var obj = identModel.GetObject(path.WithoutPart());
                var id = identModel.GetPositionId(obj);
                var bookmark = APEnvironment.BookmarkMgr.GetBookmark(_parentEditor.ProjectHandle, _parentEditor.ObjectGuid, id);
                return bookmark != null;
            }
            catch {
                return false;
            }
        }

        internal override ILayoutElementBase HoveredElement => _hoveredElement;

        /// <summary>
        /// Does nothing without a primary element. Ctrl toggles the primary element in the
        /// selection rather than editing. Space or Enter prepares a monitoring value and opens the
        /// editor empty. A letter or digit opens the editor seeded with that character, and all
        /// other characters are ignored.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e) {
            base.OnKeyPress(e);

            var element = PrimarySelectedElement(out PointF location);
            if (element == null) {
                return;
            }

            // If Ctrl is pressed keyboard selection switches between elements, thus no editing is happening
            if (ModifierKeys.HasFlag(Keys.Control)) {
                ModifySelectedItems(element, location, true, false, true);
                Invalidate();
                return;
            }

            // Uses the same layout-to-control conversion as a mouse double-click, based on the
            // primary element's stored absolute position.
            var p = ZoomHandler.PointFToControl(new PointF(location.X + AutoScrollPosition.X, location.Y + AutoScrollPosition.Y));

            if (e.KeyChar == ' ' || e.KeyChar == '\r') {
                MaybePrepareVariable(element.Path);
                EnterInlineTextEdit(element, '\0', p);
            }
            else if (char.IsLetterOrDigit(e.KeyChar)) {
                EnterInlineTextEdit(element, e.KeyChar, p);
            }
        }

        /// <summary>
        /// Acts only when the path is a monitoring text part, monitoring is active and the path
        /// equals the primary element's path. The watch box may be missing, in which case nothing
        /// is prepared.
        /// </summary>
        private void MaybePrepareVariable(ILadderPath elementPath) {
            if (elementPath.Part != LadderPathPart.MonitoringText) {
                return;
            }
            if (InlineMonitoring == null) {
                return;
            }
            var selectedElement = PrimarySelectedElement(out PointF _);
            if (!selectedElement.Path.Equals(elementPath)) {
                return;
            }
            var watchbox = InlineMonitoring.GetWatchBox(selectedElement);
            watchbox?.PrepareValue();
        }

        /// <summary>
        /// While no inline edit is active, navigation keys are computed from the primary element.
        /// When handled with a non-empty result, they are applied as keyboard selection and the key
        /// is consumed. Keyboard selection skips the overwrite check and makes ModifySelectedItems
        /// follow keyboard modifier rules.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if (!InlineEditor.IsActive) {
                _parentEditor.Focus();
                var pathsToSelect = _keyboardSelectionHandler.Navigate(
                    _parentEditor, _layout, PrimarySelectedElement(out PointF _), keyData, out bool handled, out bool keepCurrentSelection);

                if (handled && pathsToSelect != null && pathsToSelect.Length != 0) {
                    SetSelectedPaths(pathsToSelect, fromKBNavigation: true, keepCurrentSelection: keepCurrentSelection);
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// With false, the raw paths of all selected elements are returned once each, parts
        /// included.
        /// </summary>
        internal ILadderPath[] GetSelectedElementPaths(bool selectionWithoutParts) {
            if (!selectionWithoutParts) {
                return SelectedElements().Select(ele => ele.Path).Distinct().ToArray();
            }

            // The result holds only paths the identification model knows. Paths without a part stay
            // as they are. Operands map to their enclosing in/out variable. A block's image and an ST
            // block's code lose their part, and all other parts are dropped.
            var rootPathsToSelect = SelectedElements().Where(ele => ele.Path.Part == LadderPathPart.None).Select(ele => ele.Path);
            // Operand expressions are replaced by the in/out variable that owns them, when one
            // exists.
            var remainingPathsToSelect = SelectedElements().Where(ele => ele.Path.Part == LadderPathPart.OperandExpression).Select(ele => ele.Path);
            var impl = _parentEditor.GetImplementationObject();
            var inOutVarsToSelect = new List<ILadderPath>();
            foreach (var path in remainingPathsToSelect) {
                MaybeAddInOutVarOfOperandToList(impl, inOutVarsToSelect, path);
            }

            var removeSpecialParts = new List<ILadderPath>();
            foreach (var path in SelectedElements().Where(ele => ele.Path.Part == LadderPathPart.None ||
                ele.Path.Part == LadderPathPart.None).Select(ele => ele.Path)) {
                // we have to deselect paths to this position with the special parts, because they do not exist in the
                // identification model
                removeSpecialParts.Add(path.WithoutPart());
            }
            // Block image and ST code parts are stripped to the bare block path.
            var selectedElementPathsWithoutOffendingParts = SelectedElements().Where(ele => ele.Path.Part == LadderPathPart.BlockBitmap ||
                ele.Path.Part == LadderPathPart.BlockSTCode)
                .Select(ele => ele.Path.WithoutPart()).ToArray();

            // Distinct merges overlaps. For example, a block selected both as a root path and
            // through its image part yields a single path.
            return rootPathsToSelect.Concat(inOutVarsToSelect).Concat(removeSpecialParts).Concat(selectedElementPathsWithoutOffendingParts)
                                    .Distinct().ToArray();
        }

        /// <summary>
        /// Both the operand's parent and the operand path itself, each without a part, are checked.
        /// Each one that is an InVariable or OutVariable is added, so both can be added. For
        /// example, an operand at V/0 under in-variable V adds V.
        /// </summary>
        private void MaybeAddInOutVarOfOperandToList(ILadderImplementationObject implObj, List<ILadderPath> inOutVarsToSelect, ILadderPath operandPath) {
            var pathWithoutPart = operandPath.WithoutPart();
            var pathParent = pathWithoutPart.GetParent();

            var obj = implObj.IdentificationModel.GetObject(pathParent);
            if (obj != null) {
                var inVar = obj as InVariable;
                var outVar = obj as OutVariable;
                if (inVar != null || outVar != null) {
                    inOutVarsToSelect.Add(pathParent);
                }
            }

            var otherobj = implObj.IdentificationModel.GetObject(pathWithoutPart);
            if (otherobj != null) {
                var inVar = otherobj as InVariable;
                var outVar = otherobj as OutVariable;
                if (inVar != null || outVar != null) {
                    inOutVarsToSelect.Add(pathWithoutPart);
                }
            }
        }

        /// <summary>
        /// This is the inverse of the mapping in GetSelectedElementPaths. In/out variables map to
        /// the operand part of their child 0, blocks to their image part, and operands and parallel
        /// branches without a part to their operand part or to themselves. Type checks run before
        /// the part check, so a block path without a part still gets its image part.
        /// </summary>
        private void MaybeGetSpecialSelectionPathAndAddToList(ILadderImplementationObject implObj, List<ILadderPath> pathsToSelect, ILadderPath pathToCheck) {
            // Paths unknown to the identification model contribute nothing.
            var thingToCheckIfItHasSpecialPath = implObj.IdentificationModel.GetObject(pathToCheck);

            if (thingToCheckIfItHasSpecialPath == null) {
                return;
            }

            if (thingToCheckIfItHasSpecialPath is InVariable || thingToCheckIfItHasSpecialPath is OutVariable) {
                // Mirrors MaybeAddInOutVarOfOperandToList, which maps a child-0 operand back to
                // its variable.
                pathsToSelect.Add(pathToCheck.Descend(new ushort[] { 0 }).WithPart(LadderPathPart.OperandExpression));
            }
            else if (thingToCheckIfItHasSpecialPath is StructuredTextBlock || thingToCheckIfItHasSpecialPath is Block) {
                pathsToSelect.Add(pathToCheck.WithPart(LadderPathPart.BlockBitmap));
            }
            else if (pathToCheck.Part == LadderPathPart.None) {
                if (thingToCheckIfItHasSpecialPath is Operand) {
                    pathsToSelect.Add(pathToCheck.WithPart(LadderPathPart.OperandExpression));
                }
                else if (thingToCheckIfItHasSpecialPath is ParallelOpen || thingToCheckIfItHasSpecialPath is ParallelClosed) {
                    pathsToSelect.Add(pathToCheck.WithPart(LadderPathPart.None));
                }
            }
        }

        /// <summary>
        /// Monitoring exists only while an online application is set and the editor is visible. The
        /// handler is unsubscribed before disposal so no late Changed event repaints. When
        /// monitoring is created, a first visitor pass collects watch expressions and two path
        /// lists, and a second pass uses those lists to add watch lines. An existing monitoring
        /// instance is kept as is, so identmodel is used only at creation.
        /// </summary>
        internal void AdaptOnlineMode(IIdentificationModel identmodel) {
            if (MainEditor.OnlineState.OnlineApplication == Guid.Empty || !_parentEditor.State.Visible) {
                if (InlineMonitoring != null) {
                    InlineMonitoring.Changed -= OnInlineMonitoringChanged;
                    InlineMonitoring.Dispose();
                    InlineMonitoring = null;
                }
            }
            else {
                if (InlineMonitoring == null) {
                    InlineMonitoring = new InlineMonitoring(MainEditor.OnlineState, _dataModel, identmodel, new Locus(_parentEditor.ProjectHandle, _parentEditor.ObjectGuid));
                    InlineMonitoring.Changed += OnInlineMonitoringChanged;
                    using (var visitor = new MonitoringPrepareVisitor(_dataModel, this, AutoScrollPosition, InlineMonitoring.WatchExpressions)) {
                        _layout?.Accept(visitor);
                        using (var addWatchlinesVisitor = new MonitoringItemsVisitor(AutoScrollPosition, this, visitor.MonitoringContactsAndCoilPaths, visitor.MonitoringENENOPaths)) {
                            _layout?.Accept(addWatchlinesVisitor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value changes only repaint and keep the current watch lines.
        /// </summary>
        private void OnInlineMonitoringChanged(object sender, InlineMonitoringEventArgs e) {
            DoInvalidate(false);
        }

        /// <summary>
        /// An active edit is cancelled, because its box would no longer match the scrolled content.
        /// Watch lines are reinitialized for the new offset.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se) {
            base.OnScroll(se);

            if (InlineEditor.IsActive) {
                InlineEditor.ExitTextEditMode(cancel: true);
            }
            DoInvalidate(true);
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            DoInvalidate(true);
        }

        /// <summary>
        /// Wheel input is ignored during inline editing. Ctrl zooms and refreshes the selection
        /// focus for the new scale. Shift with a vertical scroll bar hides that bar for the base
        /// call, so the base handler scrolls horizontally.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) {
            if (InlineEditor.IsActive) {
                return;
            }

            if ((ModifierKeys & Keys.Control) != 0) {
                var dir = ZoomHandler.GetZoomDirection(e);
                ZoomHandler.ZoomByMouseWheel(dir);
                UpdateSelectionFocus();
            }
            else if (VScroll && (ModifierKeys & Keys.Shift) != 0) {
                VScroll = false;
                base.OnMouseWheel(e);
                VScroll = true;
            }
            else {
                base.OnMouseWheel(e);
            }

            DoInvalidate(true);
        }

        /// <summary>
        /// A double-click on a monitoring text element prepares its value while monitoring is
        /// active. The inline text edit for double-clicks is started from OnMouseDown.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e) {
            base.OnDoubleClick(e);

            var element = GetElementFromMousePosition(e, true, out float _, out float _);
            if (element?.Path?.Part == LadderPathPart.MonitoringText && InlineMonitoring != null) {
                InlineMonitoring.GetWatchBox(element)?.PrepareValue();
            }
        }

        /// <summary>
        /// Watch lines are reinitialized only when layout positions may have moved, as on scroll,
        /// resize or zoom.
        /// </summary>
        private void DoInvalidate(bool releaseWatchlines) {
            if (InlineMonitoring != null) {
                if (releaseWatchlines) {
                    InlineMonitoring.ReInitWatchLines();
                }
            }
            Invalidate();
        }

        /// <summary>
        /// ShouldRestore is false while the editor opens, so RestoreEditArea does nothing during
        /// entry. Afterwards the display rectangle is stored so the scroll position can be returned
        /// to.
        /// </summary>
        private void EnterInlineTextEdit(ILayoutElementBase element, char immediateCharacter, PointF editLocation) {
            _focusState.ShouldRestore = false;
            InlineEditor.EnterTextEditMode(element, immediateCharacter, editLocation);
            _focusState.CurrentDisplayRectangle = DisplayRectangle;
            _focusState.ShouldRestore = true;
        }

        /// <summary>
        /// Restore the stored focus rectangle before switching to editing
        /// </summary>
        internal void RestoreEditArea() {
            // Restores at most once per edit, since the flag is cleared after use.
            if (_focusState.ShouldRestore) {
                SetDisplayRectLocation(_focusState.CurrentDisplayRectangle.X, _focusState.CurrentDisplayRectangle.Y);
                _focusState.ShouldRestore = false;
            }
        }

        internal string[] GetVisibleNetworkIDs() {
            return _visibleNWs;
        }

        /// <summary>
        /// Returns a new bitmap the caller owns, or null for a null path, a non-block object, a
        /// missing image or any failure. The image is copied into a Bitmap because an Image created
        /// by Image.FromStream needs its stream kept open, and the stream is disposed here.
        /// </summary>
        internal override Image GetBlockImage(ILadderPath path, bool outCommented) {
            Image image = null;

            try {
                if (path == null) {
                    return null;
                }
                var block = _parentEditor.GetImplementationObject().IdentificationModel.GetObject(path) as Block;
                if (block == null) {
                    return null;
                }
                var img = APEnvironment.SymbolInformationService.GetBlockImage(block.BlockType, outCommented,
                    new Locus(_parentEditor.ProjectHandle, _parentEditor.ObjectGuid));

                if (img != null) {
                    using (var mstream = new MemoryStream(img.Content)) {
                        using (Image imgOrig = Image.FromStream(mstream)) {
                            image = new Bitmap(imgOrig);
                        }
                    }
                }
            }
            catch {
                image = null;
            }
            return image;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Only the designer components container is released here. Base disposal always
            // follows.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer-generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LadderControl));
            SuspendLayout();
            // 
            // LadderControl
            // 
            AllowDrop = true;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            DoubleBuffered = true;
            Name = "LadderControl";
            ResumeLayout(false);

        }
        #endregion
    }
}
