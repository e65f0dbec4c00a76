/*
 * Connects a LadderControl to the ladder editor for drag and drop. It starts drags of the current
 * selection, decides which drop effect the element under the pointer gets while a drag hovers, and
 * carries out the insert, move, copy or link when the drop lands. Initialize must run first,
 * because it hooks the control's mouse and drag events. A mouse down arms a small drag rectangle,
 * and moving past it calls DoDragDrop. DragEnter and DragOver ask the editor in check-only mode,
 * through PerformModificationServiceCheck, whether the drop would succeed. The data object kept
 * from DragEnter until DragLeave or DragDrop also lets CheckForValidOperationAtPath answer for any
 * path.
 */
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using PELTELOR.ELREVIA.LadderEditor.Controls;
using PELTELOR.ELREVIA.LadderEditor.Editing.Toolbox;

namespace PELTELOR.ELREVIA.LadderEditor.Editing
{
    #region PERFORM drag&drop
    public class DragDropHandler : IDisposable
    {
        #region fields

        /// <summary>
        /// Guards Dispose so the event handlers are detached only once.
        /// </summary>
        private bool disposedValue;

        private LadderEditor _editor;
        private ToolboxHandler _toolboxHandler;
        /// <summary>
        /// True from DragEnter until DragLeave, DragDrop or a mouse move without the left button;
        /// OnMouseMove uses it to end a drag state that no DragLeave closed.
        /// </summary>
        private bool _isWithinDragDrop;
        /// <summary>
        /// Data of the drag in progress; it is null outside a drag, which makes
        /// CheckForValidOperationAtPath return false.
        /// </summary>
        private IDataObject _currentDataObject;
        #endregion
        public LadderControl LDControl { get; private set; }
        public bool IsWithinDragDrop => _isWithinDragDrop;
        /// <summary>
        /// Area around the mouse-down point that the pointer may move in before a drag starts;
        /// Rectangle.Empty means no drag is armed.
        /// </summary>
        private Rectangle DragLimitRect { get; set; }

        #region Dispose

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Managed cleanup only: detaching from LDControl stops this handler from reacting
                // to the control's events after disposal.
                if (disposing)
                {
                    LDControl.DragDrop -= OnDragDrop;
                    LDControl.DragEnter -= OnDragEnter;
                    LDControl.DragOver -= OnDragOver;
                    LDControl.HoveredElementChanged -= OnHoveredElementChanged;
                    LDControl.MouseMove -= OnMouseMove;
                }

                disposedValue = true;
            }
        }




        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region member functions: INITIALIZE & register to needed change events
        /// <summary>
        /// Must be called before the handler is used: stores the editor and control, throwing
        /// ArgumentNullException for either, then subscribes the handlers; toolboxhandler is stored
        /// as given.
        /// </summary>
        public void Initialize(LadderEditor editor, LadderControl control, ToolboxHandler toolboxhandler)
        {
            _editor = editor ?? throw new ArgumentNullException(nameof(editor));
            LDControl = control ?? throw new ArgumentNullException(nameof(control));


            LDControl.DragDrop += OnDragDrop;
            LDControl.DragEnter += OnDragEnter;
            LDControl.DragOver += OnDragOver;
            LDControl.DragLeave += OnDragLeave;
            LDControl.HoveredElementChanged += OnHoveredElementChanged;
            LDControl.MouseMove += OnMouseMove;
            LDControl.MouseDown += OnMouseDown;
            LDControl.MouseUp += OnMouseUp;
            this._toolboxHandler = toolboxhandler;
        }

        #endregion member functions: INITIALIZE
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            DragLimitRect = Rectangle.Empty;
        }

        /// <summary>
        /// Arms a drag only when the left button goes down on a layout element; a press on empty
        /// space clears the rectangle, so a later move does not start a drag.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs mea)
        {
            if (mea.Button == MouseButtons.Left)
            {
                if (LDControl.GetElementFromMousePosition(mea, false, out float _, out float _) != null)
                {
                    // Centres a rectangle of the system drag size on the press point; with a 4x4
                    // drag size and a press at (100, 50) the rectangle is (98, 48, 4, 4), and the
                    // drag begins once the pointer leaves it.
                    DragLimitRect = new Rectangle(mea.X - SystemInformation.DragSize.Width / 2, mea.Y - SystemInformation.DragSize.Height / 2, SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);
                }
                else
                {
                    DragLimitRect = Rectangle.Empty;
                }
            }
        }


        #region data obj event
        /// <summary>
        /// Clears the drag state, then repaints the control so drawing no longer reflects a drag.
        /// </summary>
        private void OnDragLeave(object sender, EventArgs e)
        {
            _currentDataObject = null;
            _isWithinDragDrop = false;
            LDControl.Invalidate();
        }

        private void OnHoveredElementChanged(object sender, LayoutElementEventArgs e)
        {
            LDControl.Invalidate();
        }

        private void OnDragEnter(object sender, DragEventArgs dea)
        {

            // Keeps the data object so that later checks, including CheckForValidOperationAtPath,
            // can test it without the event arguments; the editor's drag-and-drop cache is
            // refreshed before the first effect is computed.
            _currentDataObject = dea.Data;
            _editor.UpdateDnDCache();
            _isWithinDragDrop = true;
            SetDragDropEffects(dea);
            LDControl.Invalidate();
        }

        private void OnDragOver(object sender, DragEventArgs dea)
        {
            SetDragDropEffects(dea);
        }

        /// <summary>
        /// Runs on enter and on every DragOver, so the effect follows the element under the
        /// pointer.
        /// </summary>
        private void SetDragDropEffects(DragEventArgs dea)
        {
            // Drag event coordinates are in screen space and must be turned into client
            // coordinates before hit testing.
            Point pc = new Point(dea.X, dea.Y);
            Point pClient = LDControl.PointToClient(pc);
            MouseEventArgs mouseArgs = new MouseEventArgs(MouseButtons.None, 0, pClient.X, pClient.Y, 0);
            // A mouse event is built from the drag position so the hovered element updates through
            // the same path as a normal mouse move.
            LDControl.UpdatedHoveredElement(mouseArgs);
            LadderObject.Layout.Elements.ILayoutElementBase last = LDControl.GetElementFromMousePosition(mouseArgs, false, out float _, out float _);
            // When no element is under the pointer the path is null, which GetEffectForPart turns
            // into DragDropEffects.None.
            dea.Effect = GetEffectForPart(dea.Data, last?.Path);
        }


        #endregion

        #region diverse help funcs

        /// <summary>
        /// Returns None for a null path, for a path part outside the accepted set, or when the
        /// editor check fails; otherwise it returns the effect chosen by
        /// PerformModificationServiceCheck.
        /// </summary>
        private DragDropEffects GetEffectForPart(IDataObject data, LadderObject.Identification.ILadderPath path)
        {
            if (path == null)
            {
                return DragDropEffects.None;
            }

            //move elements
            bool placingElements = path.Part == LadderObject.Identification.LadderPathPart.Before
                  || path.Part == LadderObject.Identification.LadderPathPart.Last
                  || path.Part == LadderObject.Identification.LadderPathPart.Above
                  || path.Part == LadderObject.Identification.LadderPathPart.Below;

            //Link OpenClosed
            bool placingOpenClosed = path.Part == LadderObject.Identification.LadderPathPart.None
                                 || path.Part == LadderObject.Identification.LadderPathPart.Closing
                                 || path.Part == LadderObject.Identification.LadderPathPart.Closing
                                 || path.Part == LadderObject.Identification.LadderPathPart.Closing
                                 || path.Part == LadderObject.Identification.LadderPathPart.Closing
                                 || path.Part == LadderObject.Identification.LadderPathPart.Closing;

            // Both tests must pass. For example, a path with part Before whose check succeeds with
            // Move yields Move, while a part not listed above yields None whatever the check
            // reports.
            if (PerformModificationServiceCheck(data, path, out DragDropEffects effectToSet) && (placingElements || placingOpenClosed))
            {
                return effectToSet;
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Routes by data format to ladder elements from an editor, networks from an editor, or
        /// otherwise a toolbox item. Each route asks the editor in check-only mode and fills
        /// effectToSet, and Move is the starting effect that GetResultingEffect may change.
        /// </summary>
        private bool PerformModificationServiceCheck(IDataObject data, LadderObject.Identification.ILadderPath path, out DragDropEffects effectToSet)
        {
            effectToSet = DragDropEffects.None;
            ItemType item = DetermineItemTypeFromDataObject(data);
            DragDropEffects initialEffect = DragDropEffects.Move;

            if (data.GetDataPresent("LD_DragDropData"))
            {
                return PerformModificationServiceCheck_LadderElements(data, path, out effectToSet, initialEffect);
            }

            else if (data.GetDataPresent("LD_NW_DragDropData_NW"))
            {
                return PerformModificationServiceCheck_Networks(data, path, out effectToSet, initialEffect);
            }
            else
            {
                // Toolbox items are copied into the ladder; when no toolbox item is recognised the
                // effect stays None, so GetEffectForPart rejects the drop even if the editor check
                // returns true.
                if (item != ItemType.None)
                {
                    effectToSet = DragDropEffects.Copy;
                }

                return _editor.InsertItemByCommand(item, path, true, true);

            }
        }

        /// <summary>
        /// A single ParallelOpen or ParallelClosed element is a branch link rather than a move: its
        /// effect starts as Link, and the last LinkSelection argument is true only for the closed
        /// kind. Any other selection is moved or copied, as GetResultingEffect decides.
        /// </summary>
        private bool PerformModificationServiceCheck_LadderElements(IDataObject data, LadderObject.Identification.ILadderPath path, out DragDropEffects effectToSet, DragDropEffects initialEffect)
        {
            LadderObject.ILadderElement[] elems = CommonDataObjectHelper.ExtractElemFromDataObject(data, "LD_DragDropData", out Guid sourceGuid);

            //what do we do with the selection
            if (elems.Length == 1 && elems[0] is LadderObject.ParallelOpen)
            {
                effectToSet = GetResultingEffect(DragDropEffects.Link, sourceGuid, out bool _);
                return _editor.LinkSelection(elems, path, true, false);
            }
            else if (elems.Length == 1 && elems[0] is LadderObject.ParallelClosed)
            {
                effectToSet = GetResultingEffect(DragDropEffects.Link, sourceGuid, out bool _);
                return _editor.LinkSelection(elems, path, true, true);
            }
            else
            {
                effectToSet = GetResultingEffect(initialEffect, sourceGuid, out bool move);
                if (move)
                {
                    return _editor.MoveSelection(elems, path, true);
                }
                else
                {
                    return _editor.CopySelection(elems, path, true);
                }
            }

        }

        private bool PerformModificationServiceCheck_Networks(IDataObject data, LadderObject.Identification.ILadderPath path, out DragDropEffects effectToSet, DragDropEffects initialEffect)
        {
            LadderObject.Network[] nws = CommonDataObjectHelper.ExtractNWFromDataObject(data, "LD_NW_DragDropData_NW", out Guid sourceGuid);
            effectToSet = GetResultingEffect(initialEffect, sourceGuid, out bool move);
            if (move)
            {
                return _editor.MoveSelection(nws, path, true);
            }
            else
            {
                return _editor.CopySelection(nws, path, true);
            }
        }
        #endregion

        #region hlpFuncs

        /// <summary>
        /// A Link whose source ObjectGuid differs from this editor's is refused with None.
        /// Otherwise MaybeAdaptDDEffect applies the Ctrl key, and move is true only for Move within
        /// the same editor, so a Move effect from another editor still leads to a copy.
        /// </summary>
        private DragDropEffects GetResultingEffect(DragDropEffects initialEffect, Guid owningObjectGuid, out bool move)
        {
            // do not allow link across editors -> return DD.None
            if ((owningObjectGuid != _editor.ObjectGuid) && (initialEffect == DragDropEffects.Link))
            {
                move = false;
                return DragDropEffects.None;
            }

            DragDropEffects result = MaybeAdaptDDEffect(initialEffect, owningObjectGuid != _editor.ObjectGuid);
            move = (owningObjectGuid == _editor.ObjectGuid) && (result == DragDropEffects.Move);
            return result;
        }

        /// <summary>
        /// Null data maps to ItemType.None; any other data is resolved by the toolbox handler.
        /// </summary>
        private ItemType DetermineItemTypeFromDataObject(IDataObject data)
        {
            if (data == null)
            {
                return ItemType.None;
            }
            else
            {
                return _toolboxHandler.ToolBoxItemFromDataObject(data);
            }

        }
        #endregion

        #region DragDrop
        /// <summary>
        /// Clears the drag state first, then performs the drop that SetDragDropEffects approved,
        /// using dea.Effect as last set during the drag; the finally block repaints even when an
        /// edit throws.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs dea)
        {
            _isWithinDragDrop = false;
            _currentDataObject = null;
            Point pc = new Point(dea.X, dea.Y);
            Point pClient = LDControl.PointToClient(pc);
            MouseEventArgs mouseArgs = new MouseEventArgs(MouseButtons.None, 0, pClient.X, pClient.Y, 0);


            LadderObject.Identification.ILadderPath path = LDControl.GetElementFromMousePosition(mouseArgs, false, out float _, out float _)?.Path;

            ItemType itemType = DetermineItemTypeFromDataObject(dea.Data);
            try
            {


                // Toolbox drops are handled first; without an element under the pointer they are
                // ignored.
                if (itemType != ItemType.None)
                {
                    if (path != null)
                    {
                        _editor.InsertItemByCommand(itemType, path, checkOnly: false, fromToolbox: true);
                    }
                    return;
                }

                //DD from Editor of same obj
                if (dea.Data.GetDataPresent("LD_DragDropData") && (dea.Effect == DragDropEffects.Move || dea.Effect == DragDropEffects.Copy))
                {
                    DragDrop_ProcessLadderElements(path, dea);
                    return; //should be checked by vis.
                }

                //Link
                if (dea.Data.GetDataPresent("LD_DragDropData") && dea.Effect == DragDropEffects.Link)
                {
                    DragDrop_ProcessBranchOperation(path, dea);
                    return; //should be checked by vis.
                }
                //Network
                if (dea.Data.GetDataPresent("LD_NW_DragDropData_NW") && (dea.Effect == DragDropEffects.Move || dea.Effect == DragDropEffects.Copy))
                {
                    DragDrop_ProcessNetworks(path, dea);
                }

            }
            finally
            {
                LDControl.Invalidate();
            }
        }

        /// <summary>
        /// Moves only when the elements came from this editor (same ObjectGuid) and the effect is
        /// Move; every other case copies, which matches the move flag from GetResultingEffect.
        /// </summary>
        private void DragDrop_ProcessLadderElements(LadderObject.Identification.ILadderPath atPath, DragEventArgs dea)
        {
            LadderObject.ILadderElement[] elems = CommonDataObjectHelper.ExtractElemFromDataObject(dea.Data, "LD_DragDropData", out Guid sourceGuid);
            if ((sourceGuid == _editor.ObjectGuid) && (dea.Effect == DragDropEffects.Move))
            {

                _editor.MoveSelection(elems, atPath, false);
            }
            else
            {
                _editor.CopySelection(elems, atPath, false);
            }

        }

        private void DragDrop_ProcessNetworks(LadderObject.Identification.ILadderPath atPath, DragEventArgs dea)
        {
            // Uses the same rule as for elements: only a Move from this editor moves, and
            // everything else copies.
            LadderObject.Network[] nws = CommonDataObjectHelper.ExtractNWFromDataObject(dea.Data, "LD_NW_DragDropData_NW", out Guid sourceGuid);
            //Move only from own editor
            if (sourceGuid == _editor.ObjectGuid && dea.Effect == DragDropEffects.Move)
            {
                _editor.MoveSelection(nws, atPath, false);
            }
            else
            {
                _editor.CopySelection(nws, atPath, false);
            }
        }

        /// <summary>
        /// Passes true for a ParallelClosed and false otherwise, the same flag the check phase
        /// used, so the drop performs the link that was approved.
        /// </summary>
        private void DragDrop_ProcessBranchOperation(LadderObject.Identification.ILadderPath atPath, DragEventArgs dea)
        {
            LadderObject.ILadderElement[] elems = CommonDataObjectHelper.ExtractElemFromDataObject(dea.Data, "LD_DragDropData", out Guid _);
            _ = _editor.LinkSelection(elems, atPath, false, elems[0] is LadderObject.ParallelClosed);
        }

        #endregion

        #region Manage Mouse Move
        /// <summary>
        /// Dragging originates from here.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The bitwise test counts the left button even when other buttons are held too.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                MouseMove_ProcessHoldingLeftMouseButton(e);
            }
            // A move without the left button while still flagged as dragging means the drag ended
            // without DragLeave or DragDrop, so the state is reset the same way.
            if ((e.Button & MouseButtons.Left) != MouseButtons.Left && _isWithinDragDrop)
            {
                OnDragLeave(null, EventArgs.Empty);
            }
        }

        private void MouseMove_ProcessHoldingLeftMouseButton(MouseEventArgs e)
        {
            // Starts a drag only when one is armed and the pointer has left the drag rectangle.
            if (DragLimitRect != Rectangle.Empty && !DragLimitRect.Contains(e.X, e.Y))
            {

                // Converts the selected layout elements into ladder elements and also collects
                // selected networks; if any network is selected, networks are dragged and the
                // element list goes unused.
                LadderObject.ILadderElement[] elems = CommonLayoutSelectionHelper.GetLadderElementsForLayoutElements(LDControl.SelectedElements(), _editor.GetImplementationObject(false),
                                                                                                                     LDControl.PrimarySelectedElement(out PointF _), out LadderObject.Network[] nws);
                IDataObject dao;
                if (nws.Length != 0)
                {
                    dao = CommonDataObjectHelper.CreateDataObject(nws, "LD_NW_DragDropData_NW", _editor.ObjectGuid);
                }
                else
                {
                    dao = CommonDataObjectHelper.CreateDataObject(elems, "LD_DragDropData", _editor.ObjectGuid);
                }
                // DoDragDrop runs the drag loop and returns when the drag ends; the source offers
                // Copy, Move and Link so the target can pick any of them.
                _ = LDControl.DoDragDrop(dao, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);



            }
        }
        #endregion
        /// <summary>
        /// Applies the Ctrl key. The effect is kept for a plain drag inside the same editor or a
        /// Ctrl drag from another editor; otherwise it is swapped (Copy to Move, Move to Copy,
        /// anything else to None). For example, Move within the same editor with Ctrl becomes Copy,
        /// and Link with Ctrl becomes None.
        /// </summary>
        private DragDropEffects MaybeAdaptDDEffect(DragDropEffects originalEffect, bool fromOtherEditor)
        {
            DragDropEffects effectToSet = DragDropEffects.None;
            if (originalEffect == DragDropEffects.Copy)
            {
                effectToSet = DragDropEffects.Move;
            }

            if (originalEffect == DragDropEffects.Move)
            {
                effectToSet = DragDropEffects.Copy;
            }

            bool move = Control.ModifierKeys.HasFlag(Keys.Control);

            // No move && from Editor
            // or move && from other Editor
            if (((!move) && (!fromOtherEditor)) || (move && fromOtherEditor))
            {
                return originalEffect;
            }
            else
            {
                return effectToSet;
            }
        }


        /// <summary>
        /// Lets callers test a path against the drag in progress; outside a drag no operation is
        /// valid.
        /// </summary>
        internal bool CheckForValidOperationAtPath(LadderObject.Identification.ILadderPath path)
        {
            if (_currentDataObject == null)
            {
                return false;
            }
            else
            {
                return GetEffectForPart(_currentDataObject, path) != DragDropEffects.None;
            }
        }
    }
    #endregion

}
