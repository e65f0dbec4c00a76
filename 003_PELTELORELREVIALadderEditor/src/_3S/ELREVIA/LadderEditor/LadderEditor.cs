/*
 * Hosts a ladder-diagram control as the editor view of one object and forwards its project handle,
 * object identity and object access to an inner editor, which Initialize supplies together with an
 * implementation-object provider. Most edits follow the same path. The code builds an EditorState
 * from the current selection and a target path, asks the modification service for a promise, and,
 * unless it is only checking, runs that promise in UpdateEditorState, which records an undoable
 * action and selects the affected paths. A non-empty online application in OnlineState makes the
 * editing methods return false and forces a full layout rebuild. Drag-moves reuse a delete
 * computed ahead of time by UpdateDnDCache and apply the delete and the insert as one compound
 * undo step. Keyboard paging, breakpoint and bookmark repaints, tooltips and printing from the
 * last offline layout are handled here as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.ToolBox;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Breakpoints;
using PELTELOR.ElreVia.Utilities;

using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using PELTELOR.ELREVIA.LadderObject.Modification;

using PELTELOR.ELREVIA.LadderObjectAP;

using PELTELOR.ElreVia.Bookmarks;

using PELTELOR.ELREVIA.LadderEditor.Controls;
using PELTELOR.ELREVIA.LadderEditor.Editing;
using PELTELOR.ELREVIA.LadderEditor.Editing.Toolbox;
using PELTELOR.ELREVIA.LadderEditor.Util;

using PELTELOR.ELREVIA.LadderEditor.Printing;

namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// Implements the view, editor, online-mode, multi-selection, find/replace, printing and
    /// bookmark interfaces on one user control. The identity members of IEditor delegate to the
    /// inner editor that Initialize sets.
    /// </summary>
    [TypeGuid("{19C56ACD-13BE-4739-830A-F38189818524}")]
    public class LadderEditor : UserControl, ILadderEditor, IEditorView, IView, IEditor, IHasToolBoxItems, ISupportThemes,
        INotifyOnVisibilityChanged, IHasOnlineMode3, IHasOnlineMode2, IHasOnlineMode, ISupportsMultiSelection,
        IEditorBasedFindReplace, IHasAssociatedOnlineHelpTopic, IPrintableEx, IHasBookmarks
    {
        #region Members

        // Objects/Helpers

        #region Main Objects
        private readonly LadderControl _control = new LadderControl();
        /// <summary>
        /// Inner editor passed to Initialize. ProjectHandle, ObjectGuid, GetObjectToRead and
        /// GetObjectToModify all go through it, so Initialize has to run before any of them is
        /// used.
        /// </summary>
        private          IEditor       _editor;
        #endregion

        #region Layout Objects
        /// <summary>
        /// Theme helper exposed to other editor classes through EditorThemeHelper.
        /// </summary>
        private readonly ThemeHelper _themeHelper = new ThemeHelper();
        internal ThemeHelper EditorThemeHelper => _themeHelper;
        /// <summary>
        /// Layout options filled from the global option values by UpdateOptions and passed to every
        /// layout request in UpdateEditorContent.
        /// </summary>
        private readonly LayoutOptions _options = new LayoutOptions();
        /// <summary>
        /// Backing field of EnableThemes.
        /// </summary>
        private bool _enableThemes = true;
        #endregion

        #region DnD
        /// <summary>
        /// Drag-and-drop handler, wired to this editor, the ladder control and the toolbox handler
        /// in the constructor. Its drag state decides whether ShowPositionMarkers shows markers.
        /// </summary>
        private readonly DragDropHandler _DnD_Handler = new DragDropHandler();
        #endregion

        #region Toolbox
        /// <summary>
        /// Provides the toolbox items. The DnD handler receives it, so it is initialized before
        /// that handler.
        /// </summary>
        private readonly ToolboxHandler _toolboxHandler = new ToolboxHandler();
        #endregion

        #region Undo/Redo
        /// <summary>
        /// One undo manager per editor instance. The Undo/Redo commands, UpdateEditorState and the
        /// compound drag-move all record into it.
        /// </summary>
        private readonly IUndoManager _undoMgr  = APEnvironment.CreateUndoMgr();
        #endregion
        /// <summary>
        /// Set by Initialize; turns the object read from the inner editor into the ladder
        /// implementation object.
        /// </summary>
        private ILadderImplementationObjectProvider _implObjectProvider;

        // Features
        private bool _showAllPositionMarkers;

        #region Text-/Online-mode
        /// <summary>
        /// Current online state. OnlineApplication equal to Guid.Empty means offline, which
        /// IsOnline and ChangeBreakPoint test.
        /// </summary>
        private OnlineState _onlineState;
        /// <summary>
        /// Backing field of FlowControlEnabled.
        /// </summary>
        private bool _bFlowControlEnabled;
        #endregion

        #region LC Helpers
        /// <summary>
        /// Short random id generated in the constructor and passed to the layout service with each
        /// layout request of this editor instance.
        /// </summary>
        internal readonly string _editorId;

        /// <summary>
        /// Path with an empty network id, an empty element path and the Model part, standing for
        /// the end of the model. GetFocusedElementPath returns it when nothing is selected, and
        /// GetEditorStateFromResult keeps it unchanged as a drop target.
        /// </summary>
        private static readonly ILadderPath EndPath = APEnvironment.IdentificationService.CreatePath(string.Empty, Array.Empty<ushort>()).WithPart(LadderPathPart.Model);
        internal string GetPreselectedTypeForLDObject(ILadderPath path, string content)
        {
            // Asks the symbol service for the type of the given content at the path, using the
            // read-only identification model and a locus built from this object's project handle
            // and GUID.
            return APEnvironment.SymbolInformationService.GetTypeOfItem(content, path, GetImplementationObject(false).IdentificationModel, new Locus(ProjectHandle, ObjectGuid));
        }
        /// <summary>
        /// UpdateDnDCache fills this field and the next two from the selection when a drag starts.
        /// MoveSelection then reuses them, so the delete half of a move is always computed against
        /// the selection from before the drag.
        /// </summary>
        private ModificationPromise _cachedDeleteOperation;
        private ModificationResult _cachedDeleteResult;
        private EditorState _cachedEditorStateBeforeDelete;
        /// <summary>
        /// True only while MoveSelection_Process applies the delete half of a move, so Reload skips
        /// rebuilding the view between the delete and the insert.
        /// </summary>
        private bool _suppressUpdateEditor;
        /// <summary>
        /// The layout of the last offline view, used for printing.
        /// </summary>
        private ILayoutElementBase _offlineLayout;

        #endregion

        #region Components
        /// <summary>
        /// Designer component container; Dispose releases it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>
        /// Holds the visibility flag that OnVisibilityChanged updates.
        /// </summary>
        public State State { get; private set; }
        /// <summary>
        /// Created in the constructor and initialized once the handle exists. Edits and undo/redo
        /// call SetUpdateLanguageModelRequired on it.
        /// </summary>
        public MessageIndicationController MessageIndicationController { get; private set; }
        /// <summary>
        /// Disposed in OnHandleDestroyed.
        /// </summary>
        private ToolTip _toolTip;
        /// <summary>
        /// Text last shown by ShowTooltip. It is compared with new text so the same tooltip is not
        /// shown again on every call.
        /// </summary>
        private string _lasttoolTipText = String.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// The inner editor and provider are still null after construction, so Initialize must
        /// follow before any content is laid out.
        /// </summary>
        public LadderEditor()
        {
            InitializeComponent();
            State = new State();
            // Option values are copied before any layout, so the first layout already uses the
            // current settings.
            UpdateOptions();
            this.MessageIndicationController = new MessageIndicationController(this);
            _control.Dock = System.Windows.Forms.DockStyle.Fill;
            // The control gets its parent before it is added to Controls.
            _control.InitializeParent(this);
            this.Controls.Add(_control);
            // Toolbox items are built before the DnD handler is initialized with the toolbox
            // handler.
            _toolboxHandler.InitToolboxItems();
            _DnD_Handler.Initialize(this, _control, _toolboxHandler);
            // A fresh id for each instance, so two editors on the same object still pass different
            // ids to the layout service.
            _editorId = ShortId.Generate();
            _toolTip = new ToolTip();
        }
        #endregion

        #region Helper

        /// <summary>
        /// Copies the global option values into _options. The change is only seen by the next
        /// layout, which is why OnOptionChanged follows this with a full UpdateEditorContent.
        /// </summary>
        private void UpdateOptions()
        {
            this._options.Operands.ShowAddresses        = OptionsHelper.ShowOperandAddresses;
            this._options.Operands.ShowComments         = OptionsHelper.ShowOperandComments;
            this._options.Operands.ShowSymbolComments   = OptionsHelper.ShowOperandSymbolComments;
            this._options.Operands.MaxAvgCharsPerLine   = OptionsHelper.OperandMaxAvgCharsPerLine;
            this._options.Operands.MaxLineCount         = OptionsHelper.OperandMaxLineCount;
            this._options.Network.ShowNetworkTitle      = OptionsHelper.ShowNetworkTitle;
            this._options.Network.ShowNetworkComment    = OptionsHelper.ShowNetworkComment;
            this._options.Network.ShowNetworkSeparators = OptionsHelper.ShowNetworkSeparators;
            this._options.BlockOption.ShowIcon          = OptionsHelper.ShowIcon;
        }
        #endregion

        #region Properties
        #region IEditorView Properties

        /// <summary>
        /// Returns the wrapper itself, so callers of the view see this class and not the inner
        /// editor.
        /// </summary>
        public IEditor Editor { get { return this; } }

        public Control Control { get { return this; } }
        /// <summary>
        /// The ladder control is the single pane.
        /// </summary>
        public Control[] Panes { get { return new Control[] { _control }; } }

        /// <summary>
        /// Name of the object being read, or an empty string when none can be read, for example
        /// while ObjectGuid is Guid.Empty.
        /// </summary>
        public string Caption
        {
            get
            {
                var selectedObject = this.GetObjectToRead();
                if (selectedObject == null)
                {
                    return string.Empty;
                }
                return selectedObject.Name;
            }
        }

        public string Description
        {
            // Same text as Caption.
            get { return Caption; }
        }

        public Icon SmallIcon { get { return Resource.LD2Small; } }

        /// <summary>
        /// The small icon is reused for the large one.
        /// </summary>
        public Icon LargeIcon { get { return SmallIcon; } }

        public DockingPosition DefaultDockingPosition
        {
            // The editor opens floating by default.
            get { return DockingPosition.Floating; }
        }

        public DockingPosition PossibleDockingPositions
        {
            get
            {
                // Every listed docking position is allowed.
                return DockingPosition.Top | 
                    DockingPosition.Bottom |
                    DockingPosition.Left |
                    DockingPosition.Right |
                    DockingPosition.Floating |
                    DockingPosition.Dockable;
            }
        }
        #endregion

        #region IEditor Properties

        /// <summary>
        /// Delegates to the inner editor, so it needs Initialize to have run.
        /// </summary>
        public int ProjectHandle { get { return _editor.ProjectHandle; } }
        public Guid ObjectGuid { get { return _editor.ObjectGuid; } }
        #endregion

        #region Undo/Redo
        /// <summary>
        /// Shared undo manager, also used by EditAction callers inside the editor.
        /// </summary>
        internal IUndoManager EditorUndoMgr { get { return _undoMgr; } }
        #endregion
        #endregion

        #region Methods
        #region IEditor Members

        /// <summary>
        /// Edit commands are queried by calling the same methods that execute them, with checkonly
        /// set to true, so the enabled state and the execution share one code path. Undo and redo
        /// ask the undo manager. Any other command returns false.
        /// </summary>
        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            if (commandGuid == Constants.GUID_EDITUNDO)
                return EditorUndoMgr.CanUndo;

            if (commandGuid == Constants.GUID_EDITREDO)
                return EditorUndoMgr.CanRedo;

            if (commandGuid == Constants.GUID_EDITDELETE)
                return this.DeleteSelection(true);

            if (commandGuid == Constants.GUID_EDITCOPY)
                return this.CopySelectionToClipboard(true);

            if (commandGuid == Constants.GUID_EDITPASTE)
                return this.PasteFromClipBoard(true);

            if (commandGuid == Constants.GUID_EDITCUT)
                return this.CutSelection(true);

            return false;
        }

        /// <summary>
        /// Orders two encoded positions by converting each into a ladder path plus a sub-position.
        /// It compares, in this order, the network's index in the data model, the element path, the
        /// path part and finally the sub-position; the first non-zero result wins.
        /// </summary>
        public int ComparePositions(long nPosition1, long nPosition2)
        {
            var impl = this.GetImplementationObject(false);
            // FindIndex returns -1 for an unknown network id, so positions in an unknown network
            // sort before those in every known network.
            int CompareNetworks(string networkId1, string networkId2)
            {
                int index1 = Array.FindIndex(impl.DataModel.Networks, network => network.Id == networkId1);
                int index2 = Array.FindIndex(impl.DataModel.Networks, network => network.Id == networkId2);
                return index1.CompareTo(index2);
            }
            var iden = impl.IdentificationModel;
            short part1, part2;
            ILadderPath path1 = iden.Convert(nPosition1, out part1);
            ILadderPath path2 = iden.Convert(nPosition2, out part2);
            // Nulls can not be compared - a partial order is required
            if (path1 == null || path2 == null)
            {
                // Positions that do not decode come last: a decoded path against a null one gives
                // false.CompareTo(true) = -1, and two nulls compare as equal.
                return (path1 == null).CompareTo(path2 == null);
            }

            int result = CompareNetworks(path1.NetworkId, path2.NetworkId);
            if (result != 0)
            {
                return result;
            }

            // Reached only when both positions lie in the same network.
            result = CompareElementPaths(path1.ElementPath, path2.ElementPath);
            if (result != 0)
            {
                return result;
            }

            // Same element: the path part decides, then the sub-position inside that part.
            result = path1.Part.CompareTo(path2.Part);
            if (result != 0)
            {
                return result;
            }

            return part1.CompareTo(part2);
        }

        /// <summary>
        /// Compares two element paths one index at a time, treating the missing entries of the
        /// shorter path as 0. For example, {1} equals {1,0}, {1} is less than {1,2}, and {2,1} is
        /// greater than {2} because 1 &gt; 0 at index 1.
        /// </summary>
        private int CompareElementPaths(ushort[] elementPath1, ushort[] elementPath2)
        {
            for (int i = 0; i < Math.Max(elementPath1.Length, elementPath2.Length); i++)
            {
                ushort n1 = (i < elementPath1.Length) ? elementPath1[i] : (ushort)0;
                ushort n2 = (i < elementPath2.Length) ? elementPath2[i] : (ushort)0;
                int result = n1.CompareTo(n2);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs the same edit methods as CanExecuteStandardCommand with checkonly false. Undo and
        /// redo also flag a language-model update. Unknown commands are ignored.
        /// </summary>
        public void ExecuteStandardCommand(Guid commandGuid)
        {
            if (commandGuid == Constants.GUID_EDITUNDO)
            { 
                EditorUndoMgr.Undo();
                MessageIndicationController.SetUpdateLanguageModelRequired();
            }
            else if (commandGuid == Constants.GUID_EDITREDO)
            {
                EditorUndoMgr.Redo();
                MessageIndicationController.SetUpdateLanguageModelRequired();
            }
            else if(commandGuid == Constants.GUID_EDITDELETE)
                this.DeleteSelection(false);
            else if(commandGuid == Constants.GUID_EDITCOPY)
                this.CopySelectionToClipboard(false);
            else if(commandGuid == Constants.GUID_EDITPASTE)
                this.PasteFromClipBoard(false);
            else if (commandGuid == Constants.GUID_EDITCUT)
                this.CutSelection(false);
        }

        /// <summary>
        /// For reading, returns the implementation object of whatever the inner editor reads. For
        /// modifying, returns null when online, before the inner editor is asked for a writable
        /// object. Returns null when no object is available; otherwise the provider converts the
        /// object's content.
        /// </summary>
        public ILadderImplementationObject GetImplementationObject(bool bToModify = false)
        {
            IMetaObject pouObj;
            if (bToModify)
            {
                if (IsOnline())
                    return null;

                pouObj = _editor.GetObjectToModify();
            }
            else
            {
                pouObj = _editor.GetObjectToRead();
            }

            if (pouObj == null)
                return null;

            return _implObjectProvider.GetLadderImplementationObject(pouObj.Object);
        }

        /// <summary>
        /// Explicit interface form that returns the same object typed as object.
        /// </summary>
        object ILadderEditor.GetImplementationObject(bool bToModify)
        {
            return GetImplementationObject(bToModify);
        }

        public IMetaObject GetObjectToModify()
        {
            return _editor.GetObjectToModify();
        }

        /// <summary>
        /// Returns null without asking the inner editor while no object GUID is set.
        /// </summary>
        public IMetaObject GetObjectToRead()
        {
            if (_editor.ObjectGuid == Guid.Empty)
                return null;

            return _editor.GetObjectToRead();
        }

        /// <summary>
        /// Determines the position and length of the selection in the editor.
        /// </summary>
        /// <param name="nPosition">position of selection</param>
        /// <param name="nLength">length of selection</param>
        public void GetSelection(out long nPosition, out int nLength)
        {
            // Values reported when nothing is selected: position -1 and length 0.
            nPosition = -1;
            nLength = 0;

            var selectedelements = _control.SelectedElements();
            if (selectedelements.Length > 0)
            {
                // Only the first selected element counts.
                var element = selectedelements.First();
                var impl = GetImplementationObject(false);
                ILadderPath path = element.Path;
                // Converts the element's path into its position id with sub-position 0.
                nPosition = impl.IdentificationModel.Convert(path, 0);
                int innerPosition;
                // With an active inline edit, the caret offset becomes the sub-position and the
                // inline selection supplies the length.
                if (_control.InlineEditor.GetCurrentSelection(out innerPosition, out nLength))
                {
                    nPosition = PositionHelper.CombinePosition(nPosition, (short)innerPosition);
                }
                else
                {
                    // Otherwise the content-string call fills in nLength. It receives a local copy
                    // of the position, so nPosition keeps the element's position id.
                    long position = nPosition;
                    ((IEmbeddedObject)impl).GetContentString(ref position, ref nLength, true);
                }
            }
        }

        /// <summary>
        /// Both arguments are required. Every member that reaches the inner editor or the provider
        /// depends on this call.
        /// </summary>
        public void Initialize(IEditor pouEditor, ILadderImplementationObjectProvider implObjectProvider)
        {
            if (pouEditor == null)
                throw new ArgumentNullException("pouEditor");
            if (implObjectProvider == null)
                throw new ArgumentNullException("implObjectProvider");

            _editor = pouEditor;
            _implObjectProvider = implObjectProvider;
        }

        /// <summary>
        /// Empty body: marks are not shown, and the tag is not stored.
        /// </summary>
        public void Mark(long nPosition, int nLength, object tag)
        {
        }

        /// <summary>
        /// Skipped while a drag-move is applying its delete half, so the view is only rebuilt after
        /// the insert.
        /// </summary>
        public void Reload()
        {
            if (_suppressUpdateEditor)
                return;

            UpdateEditorContent(false);
        }

        /// <summary>
        /// Empty body: nothing is written back here, whatever bCommit is.
        /// </summary>
        public void Save(bool bCommit)
        {
        }

        /// <summary>
        /// Selects the single path decoded from the position; nLength and the sub-position are not
        /// used. A position that does not decode clears the selection and redraws the view.
        /// </summary>
        public void Select(long nPosition, int nLength)
        {
            var path = GetImplementationObject(false).IdentificationModel.Convert(nPosition, out short _);
            if (path == null)
            {
                _control.ClearSelectedItems();
                this.UpdateEditorContent(false);
            }
            else
                _control.SetSelectedPaths(new ILadderPath[] { path }, false, false);
        }

        /// <summary>
        /// Empty body; the object comes from the inner editor that Initialize sets.
        /// </summary>
        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
        }

        public void UnmarkAll(object tag)
        {
        }
        #endregion

        #region internal View Methods
        /// <summary>
        /// Rebuilds the layout of the read-only implementation object and hands it to the control.
        /// A full layout is made when requested or when the control has none yet; otherwise the
        /// current data model and layout are passed so the service can update them. The graphics
        /// object is only used for text measurement and is disposed at the end.
        /// </summary>
        internal void UpdateEditorContent(bool needFullLayoutInit)
        {
            using (Graphics g = this._control.CreateGraphics())
            {
                var implObj       = this.GetImplementationObject(false);
                var measureServer = new TextMeasurementService(g, _control.Font);
                // The keyboard selection handler is reset before the new layout replaces the old
                // one.
                _control.ReInitializeKeyboardSelectionHandler();
                // The online locus is built only while an online application is set; offline it is
                // null.
                var locus = this.OnlineState.OnlineApplication != Guid.Empty
                        ? new Locus(this.ProjectHandle, this.OnlineState.OnlineApplication) : null;
                ILayoutElementBase layout;
                if (needFullLayoutInit || _control.CurrentLayout == null)
                {
                    layout = APEnvironment.LayoutService.GetLayout(implObj.DataModel,
                       implObj.IdentificationModel, measureServer, null,
                       this._options, new Locus(this.ProjectHandle, this.ObjectGuid), _editorId, locus, true);
                }
                else
                {
                    layout = APEnvironment.LayoutService.GetLayout(implObj.DataModel,
                        implObj.IdentificationModel, measureServer,
                        this._options, _control.CurrentDM, _control.CurrentLayout, new Locus(this.ProjectHandle, this.ObjectGuid), this._editorId);
                }

                // Only offline layouts are kept, so printing always uses the last offline view
                // even while the editor is online.
                if (!IsOnline())
                {
                    _offlineLayout = layout;
                }

                // The data model and layout are set first; the text measurement service then
                // follows.
                _control.SetDataModelAndLayout(implObj.DataModel, layout);
                this._control.UpdateTextMeasurementService(measureServer);
            }
        }

        private bool IsOnline()
        {
            // Offline exactly when no online application is set.
            return _onlineState.OnlineApplication != Guid.Empty;
        }

        /// <summary>
        /// Gives the target for commands without an explicit path: the first selected element's
        /// path, EndPath when nothing is selected but the control has focus, and null otherwise, in
        /// which case insert and paste give up.
        /// </summary>
        internal ILadderPath GetFocusedElementPath()
        {
            if (_control.SelectedElements().Any())
                return _control.SelectedElements().First()?.Path;

            if (_control.Focused)
                return EndPath;

            return null;
        }
        internal void ToggleDragDropView()
        {
            // Toggles showing every position marker, regardless of any drag.
            _showAllPositionMarkers = !_showAllPositionMarkers;
        }
        /// <summary>
        /// Markers show everywhere when toggled on; during a drag only where the DnD handler
        /// accepts a drop at the path; otherwise nowhere.
        /// </summary>
        internal bool ShowPositionMarkers(ILadderPath path)
        {
            if (_showAllPositionMarkers)
                return true;

            if (_DnD_Handler.IsWithinDragDrop)
                return _DnD_Handler.CheckForValidOperationAtPath(path);

            return false;
        }

        #endregion
        #region IView Members

        public bool EnableThemes
        {
            get { return _enableThemes; }
            // The setter stores the value and calls UpdateColorsToTheme.
            set
            {
                _enableThemes = value;
                UpdateColorsToTheme();
            }
        }
        #endregion
        #region IHasToolBoxItems Members

        public IToolBoxItem[] ToolBoxItems
        {
            // Items come from the toolbox handler built in the constructor.
            get{return  this._toolboxHandler.ToolBoxItems;}
        }
        #endregion

        #region Toolbox Methods
        /// <summary>
        /// Empty body; EnableThemes still calls it.
        /// </summary>
        internal void UpdateColorsToTheme()
        {
        }
        /// <summary>
        /// Inserts a new toolbox item at the given path, or at the focused path when none is given.
        /// With no path at all, check mode returns false and execution throws. The editor state
        /// keeps the selection without path parts. Networks, block input pins and other element
        /// types take different modification calls, and a successful edit moves the focus back to
        /// the editor.
        /// </summary>
        public bool InsertItemByCommand(ItemType itemType, ILadderPath atPath, bool checkOnly, bool fromToolbox)
        {
            if (IsOnline())
                return false;

            if (atPath == null)
                atPath = GetFocusedElementPath();

            if (atPath == null)
            {
                if (checkOnly)
                    return false;
                throw new ArgumentException("atPath");
            }


            // Toolbox drops and command insertions are passed to the modification service as
            // different kinds of edit.
            var kindOfEdit = fromToolbox ? KindOfEdit.DnDfromToolBox : KindOfEdit.Command;
            EditorState currentEditorState = GetCurrentEditorState(atPath, true, kindOfEdit);
            ModificationPromise promise;

            if (itemType == ItemType.Network)
            {
                promise = APEnvironment.Modification.Insert(DefaultToolboxElements.GetNewNetworkElementFromToolbox(), currentEditorState);
            }
            else if (itemType == ItemType.Blockinput)
            {
                // Block input pins go through a helper that can fall back to appending a pin.
                promise = this.AddOrAppendBlockInputPins(atPath, kindOfEdit, currentEditorState);
            }
            else
            {
                promise = APEnvironment.Modification.Insert(DefaultToolboxElements.GetNewLadderElementForTBItem(itemType), currentEditorState);
            }

            // A null promise means the modification service refused the insert; in check mode this
            // is the whole answer.
            bool successful = promise != null;

            if (!checkOnly && successful)
            {
                // Only now is the promise run and recorded for undo.
                UpdateEditorState(promise, currentEditorState);
                this.Focus();
            }

            return successful;
        }



        /// <summary>
        /// Tries adding a block input pin at the selected pin of the block. If that is not possible
        /// and the drop path lies at the block output or the block image, a new input pin is 
        /// appended to the block.
        /// </summary>
        /// <returns>the <see cref="ModificationPromise"/> of the pin operation or null if operation not possible</returns>
        private ModificationPromise AddOrAppendBlockInputPins(ILadderPath atPath, KindOfEdit currentKindOfEdit, EditorState editorState)
        {
            // Stays null until one of the two pin operations is possible.
            ModificationPromise promise = null;

            // get the block that is under the selection
            if (editorState.Selection.Length != 1)
            {
                return null;
            }
            // The only selected path identifies the block and the pin.
            var path = editorState.Selection[0];
            // pathExcluded, when set, rules out adding a pin at the selected position.
            LadderObject.Block block = Common.GetBlockAtPath(path, editorState.IdentificationModel, out bool pathExcluded);
            // The last element-path entry minus 1 is the pin index, so a last entry of 3 asks
            // about index 2.
            int index = path.ElementPath.Last() - 1;

            if (!pathExcluded && APEnvironment.SymbolInformationService.CanAddPinForBlock(block, index))
            {
                promise = APEnvironment.Modification.AddBlockPin("", null, editorState);
            }

            // insertion at the ouput pin does not work: just append a new io pin at the end
            if (promise == null &&(editorState.DropPath?.Part == LadderPathPart.BlockOutput
                    || editorState.DropPath?.Part == LadderPathPart.BlockBitmap))
            {
                // A second state keeps the path parts, which AppendInputOperation needs to see
                // whether the output or the block image was hit.
                var state = GetCurrentEditorState(atPath, false, currentKindOfEdit);
                promise = this.AppendInputOperation(block, state);
            }
            return promise;
        }

        /// <summary>
        /// Appends an input pin after the last one. It requires a block and a single selected path
        /// on the block output or the block image; index -1 asks whether appending is allowed. The
        /// selection is rebuilt on the same element with the BlockInput part before the pin is
        /// added.
        /// </summary>
        private ModificationPromise AppendInputOperation(Block block, EditorState editorStateWithParts)
        {
            if (block == null ||
                editorStateWithParts.Selection.Length != 1 ||
                editorStateWithParts.Selection[0].Part != LadderPathPart.BlockOutput && editorStateWithParts.Selection[0].Part != LadderPathPart.BlockBitmap)
            {
                return null;
            }

            if (APEnvironment.SymbolInformationService.CanAddPinForBlock(block, -1))
            {
                var path = editorStateWithParts.Selection[0];
                var blockInputPath = APEnvironment.IdentificationService.CreatePath(path.NetworkId, path.ElementPath).WithPart(LadderPathPart.BlockInput);
                var selection = new[] { blockInputPath };
                var stateWithoutParts = new EditorState(editorStateWithParts.DataModel, editorStateWithParts.IdentificationModel, editorStateWithParts.Locus, selection, editorStateWithParts.DropPath, editorStateWithParts.KindOfEdit);
                return APEnvironment.Modification.AddBlockPin("", null, stateWithoutParts);
            }

            return null;
        }

        /// <summary>
        /// Inserts copies of the dragged elements at the drop path. A drop onto the path that is
        /// already the only selection is refused, and any exception counts as failure.
        /// </summary>
        public bool CopySelection(ILadderElement[] itemsToDrop, ILadderPath atPath, bool checkonly)
        {
            bool success;
            try
            {
                EditorState currentEditorState = GetCurrentEditorState(atPath, true, KindOfEdit.DnDExisting);
                bool atPathSelected = currentEditorState.Selection.Length == 1 && currentEditorState.Selection.FirstOrDefault() == atPath;
                if (atPathSelected)
                    return false;
                ModificationPromise promise = APEnvironment.Modification.Insert(itemsToDrop, currentEditorState);
                success = promise != null;
                if (!checkonly && success)
                    UpdateEditorState(promise, currentEditorState);
            }
            catch
            {
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Same as the element overload, but inserts whole networks.
        /// </summary>
        public bool CopySelection(Network[] networksToDrop, ILadderPath atPath, bool checkOnly)
        {
            bool success;
            try
            {
                var currentEditorState = this.GetCurrentEditorState(atPath, true, KindOfEdit.DnDExisting);
                if (currentEditorState.Selection.Length == 1 && currentEditorState.Selection.FirstOrDefault() == atPath)
                    return false;
                ModificationPromise promise = APEnvironment.Modification.Insert(networksToDrop, currentEditorState);
                success = promise != null;
                if (!checkOnly && success)
                    this.UpdateEditorState(promise, currentEditorState);
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Moves dragged elements inside this editor. The delete comes from the cache filled by
        /// UpdateDnDCache, taking a snapshot only if none exists, and the insert is computed
        /// against the model as it stands after that delete. Any exception returns false.
        /// </summary>
        public bool MoveSelection(ILadderElement[] itemsToDrop, ILadderPath atPath, bool checkonly)
        {
            if (IsOnline())
                return false;

            bool success = false;
            try
            { // We can only move from within the LadderEditor
                // Without a prior UpdateDnDCache only the state is cached here; the delete
                // operation stays null and the precondition check fails.
                if (_cachedEditorStateBeforeDelete == null)
                {
                    _cachedEditorStateBeforeDelete = GetCurrentEditorState(null, true, KindOfEdit.DnDExisting);
                }
                // The path to where we want to move must currently not be selected
                ModificationPromise deleteOperation;
                EditorState stateAfterDelete;
                if (!MoveSelection_CheckPreconditions(_cachedEditorStateBeforeDelete, atPath, out deleteOperation, out stateAfterDelete))
                    return false;
                // Insert
                ModificationPromise promise = APEnvironment.Modification.Insert(itemsToDrop, stateAfterDelete);
                // In check mode only the insert promise is tested; nothing is changed.
                success = promise != null;
                if (!checkonly && success)
                    MoveSelection_Process(_cachedEditorStateBeforeDelete, promise, deleteOperation, stateAfterDelete);
            }
            catch
            {
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Same as the element overload, but moves whole networks.
        /// </summary>
        public bool MoveSelection(Network[] networksToDrop, ILadderPath atPath, bool checkOnly)
        {
            if (IsOnline())
                return false;

            bool success = false;
            try
            { // We can only move from within the LadderEditor
                if (_cachedEditorStateBeforeDelete == null)
                    _cachedEditorStateBeforeDelete = GetCurrentEditorState(null, true, KindOfEdit.DnDExisting);
                // The path to where we want to move must currently not be selected
                ModificationPromise deleteOperation;
                EditorState stateAfterDelete;
                if (!MoveSelection_CheckPreconditions(_cachedEditorStateBeforeDelete, atPath, out deleteOperation, out stateAfterDelete))
                    return false;
                // Insert
                ModificationPromise promise = APEnvironment.Modification.Insert(networksToDrop, stateAfterDelete);
                success = promise != null;
                if (!checkOnly && success)
                    this.MoveSelection_Process(_cachedEditorStateBeforeDelete, promise, deleteOperation, stateAfterDelete);
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Finds the object that holds the drop path in the current model and remembers its
        /// position id. It then relocates the target in the model left by the cached delete. It
        /// fails when the drop path is the only selected path, when no object holds it, when no
        /// delete is cached, or when the target cannot be found after the delete.
        /// </summary>
        private bool MoveSelection_CheckPreconditions(EditorState editorState, ILadderPath atPath, out ModificationPromise deleteOperation, out EditorState stateAfterDelete)
        {
            deleteOperation = null;
            stateAfterDelete = null;

            bool atPathSelected = editorState.Selection.Length == 1 && editorState.Selection.FirstOrDefault() == atPath;
            if (atPathSelected)
                return false;
            // Get object which contains the remembered atPath
            var identification = GetImplementationObject(false).IdentificationModel;
            // The part is stripped so the lookup finds the element itself, not one of its parts.
            var containingPath = atPath.WithoutPart();
            object objectContainingPath = identification.GetObject(containingPath);
            if (objectContainingPath == null)
                return false;
            long positionIdOfContainingObject = identification.GetPositionId(objectContainingPath);

            deleteOperation = _cachedDeleteOperation;
            if (_cachedDeleteOperation == null)
                return false;
            // The cached delete result describes the model after the delete, so the insert target
            // is relocated in that model.
            stateAfterDelete = GetEditorStateFromResult(_cachedDeleteResult, objectContainingPath, atPath, positionIdOfContainingObject);
            if (stateAfterDelete == null)
                return false;
            return true;
        }
        /// <summary>
        /// Applies the delete and then the insert as one compound undo action named "DragMove".
        /// </summary>
        private void MoveSelection_Process(EditorState editorState, ModificationPromise insertOperation, ModificationPromise deleteOperation, EditorState stateAfterDelete)
        {
            bool deletePerformed = false;
            bool insertPerformed = false;
            try
            {
                // Delete
                EditorUndoMgr.BeginCompoundAction("DragMove");
                // Reload is suppressed during the delete so the view is not rebuilt between the
                // two steps.
                _suppressUpdateEditor = true;
                UpdateEditorState(deleteOperation, editorState);
                deletePerformed = true;
                _suppressUpdateEditor = false;
                // The insert runs against the state computed for the model after the delete.
                UpdateEditorState(insertOperation, stateAfterDelete);
                insertPerformed = true;
            }
            finally
            {
                // The compound action is always closed. If the delete ran but an exception left
                // the insert step, one Undo reverts the whole compound action, and the exception
                // still reaches the caller.
                EditorUndoMgr.EndCompoundAction();
                _suppressUpdateEditor = false;
                if (deletePerformed && !insertPerformed)
                    EditorUndoMgr.Undo();
            }

        }
        /// <summary>
        /// Deletes the selection with its path parts removed. If the modification service refuses,
        /// two fallbacks are tried: removing the selected block pins when their block allows it,
        /// or, for a single path on the Model part, deleting the element itself. Bookmarks of
        /// deleted networks are cleared before the delete is applied.
        /// </summary>
        public bool DeleteSelection(bool checkonly)
        {
            if (IsOnline())
                return false;

            // Delete
            EditorState currentEditorState = GetCurrentEditorState(EditorState.NoDropPath, true);
            // Works on the part-stripped selection built just above.
            ModificationPromise deleteOperation = APEnvironment.Modification.Delete(currentEditorState);

            if (deleteOperation == null)
            {
                // Delete-Operation failed.
                var selectionState = this.GetCurrentEditorState(EditorState.NoDropPath, false);
                // we may want to delete multiple selected block pins
                if (selectionState.Selection.Any(t => t.Part == LadderPathPart.BlockInput || t.Part == LadderPathPart.BlockInput))
                {
                    // All selected pins must belong to one block and be removable together.
                    if (this.CheckPreconditionOfRemovePins(selectionState))
                        deleteOperation = APEnvironment.Modification.RemoveBlockPin(currentEditorState);
                }
                else if (selectionState.Selection.Length == 1 && 
                    selectionState.Selection.Any(t => t.Part == LadderPathPart.Model))
                {
                    // Cut off the part in order to select the element itself
                    var actual = selectionState.Selection[0];
                    // Same selection with the part removed, so the element itself is deleted.
                    var noEditorState = new EditorState(selectionState.DataModel, selectionState.IdentificationModel, selectionState.Locus,
                                                        new ILadderPath[] {actual.WithoutPart()}, selectionState.DropPath);
                    deleteOperation = APEnvironment.Modification.Delete(noEditorState);
                }
            }

            var success = deleteOperation != null;
            if (!checkonly && success)
            {
                // Runs before the delete so the networks can still be found in the current
                // identification model.
                UpdateBookmarksOnDelete(currentEditorState);
                UpdateEditorState(deleteOperation, currentEditorState);
            }
            return success;
        }

        /// <summary>
        /// Checks whether every selected pin can be removed together. Each selected path must be an
        /// Input or Output under the same parent as the first, and the block must exist. The pin
        /// indices are the last element-path entries minus 1; pins ending in 2 and 3 give indices 1
        /// and 2, which the symbol service then checks.
        /// </summary>
        private bool CheckPreconditionOfRemovePins(EditorState editorState)
        {
            var selection = editorState.Selection;
            if (selection.Length < 1)
                return false;
            var actual = selection[0].WithoutPart();
            var parent = actual.GetParent();
            var block = Common.GetBlockAtPath(actual, editorState.IdentificationModel, out bool _);
            if (block == null)
                return false;
            // One index per selected path, filled in selection order.
            var indices = new int[selection.Length];
            for (var i = 0; i < selection.Length; ++i)
            {
                var sel = selection[i];
                if (!sel.WithoutPart().GetParent().Equals(parent))
                    return false;
                // the obj must be a block pin
                var obj = editorState.IdentificationModel.GetObject(sel.WithoutPart());
                if ((!(obj is Input)) && (!(obj is Output))) 
                    return false;
                // the index starts at 0 for the inputs
                indices[i] = sel.ElementPath.Last() - 1;
            }
            return APEnvironment.SymbolInformationService.CanRemovePinsForBlock(block, indices);
        }

        public bool CopySelectionToClipboard(bool checkonly)
        {
            // With nothing selected, copying is refused even in check mode.
            if (_control.SelectedElements().Length < 1)
                return false;

            if (!checkonly)
            {
                PointF pt;
                // The helper also reports the selected networks; when there are any they are
                // copied instead of the single elements.
                var selectedElems = CommonLayoutSelectionHelper.GetLadderElementsForLayoutElements(this._control.SelectedElements(),
                        this.GetImplementationObject(false), _control.PrimarySelectedElement(out pt), out Network[] nws);

                // Networks and elements use separate clipboard formats; PasteFromClipBoard accepts
                // either.
                IDataObject dataObj;
                if (nws.Length > 0)
                    dataObj = CommonDataObjectHelper.CreateDataObject(nws, "LD_ClipBoardData_NW", this._editor.ObjectGuid);
                else
                    dataObj = CommonDataObjectHelper.CreateDataObject(selectedElems, "LD_ClipBoardData", this._editor.ObjectGuid);

                // With copy set to true, the data stays on the clipboard after the application
                // exits.
                Clipboard.SetDataObject(dataObj, true);
            }
            return true;
        }

        /// <summary>
        /// Copies and then deletes. In check mode neither step changes anything, and either step
        /// failing gives false.
        /// </summary>
        public bool CutSelection(bool checkonly)
        {
            if (IsOnline())
                return false;

            // Copying fails only when nothing is selected, and then nothing is deleted.
            bool success = this.CopySelectionToClipboard(checkonly);
            if (!success)
                return false;

            return this.DeleteSelection(checkonly);
        }

        /// <summary>
        /// Pastes the editor's clipboard data at the focused path, offline only. When the clipboard
        /// holds networks they are inserted; otherwise the extracted elements are.
        /// </summary>
        public bool PasteFromClipBoard(bool checkonly)
        {
            if (IsOnline())
                return false;

            if (!Clipboard.ContainsData("LD_ClipBoardData") && !Clipboard.ContainsData("LD_ClipBoardData_NW"))
                return false;

            // Extraction uses the element format name and returns any networks through nws.
            var objects = CommonDataObjectHelper.ExtractFromDataObject(Clipboard.GetDataObject(), "LD_ClipBoardData", out Network[] nws);

            // A null path means no selection and no focus, so there is no target.
            var path = this.GetFocusedElementPath();
            if(path == null)
                return false;
            EditorState editorState = GetCurrentEditorState(path, true, KindOfEdit.PasteExisting);
            ModificationPromise promise;

            if (nws.Length > 0)
                promise = APEnvironment.Modification.Insert(nws, editorState);
            else
                promise = APEnvironment.Modification.Insert(objects, editorState);

            bool success = promise != null;
            if (!checkonly && success)
                UpdateEditorState(promise, editorState);

            return success;
        }
        #endregion

        #region IleEdit Methods
        /// <summary>
        /// Opens a branch between the selection and the drop path. Without openBranch, the target
        /// must not be the only selected path, its part must be Network or Model, and there must be
        /// items to drop. With openBranch, the target must not be the only selected path and its
        /// part must be Model. In both modes OpenBranch is the command executed. Any exception
        /// returns false.
        /// </summary>
        public bool LinkSelection(ILadderElement[] itemsToDrop, ILadderPath atPath, bool checkOnly, bool openBranch)
        {
            if (IsOnline())
                return false;

            bool success;
            try
            {
                // The selection keeps its path parts here.
                EditorState editorState = GetCurrentEditorState(atPath, false);
                GetLinkPreconditions(itemsToDrop, editorState, atPath, out var targetPartEqualsSelection, out var containsNoItemsToDrop);
                if(!openBranch)
                {
                    if (!(!targetPartEqualsSelection && (atPath.Part == LadderPathPart.Network || atPath.Part == LadderPathPart.Model)) || containsNoItemsToDrop)
                        return false;
                }
                
                ModificationPromise promise;
                if(openBranch)
                {
                    if (targetPartEqualsSelection || atPath.Part != LadderPathPart.Model|| containsNoItemsToDrop)
                        return false;
                    promise = APEnvironment.Modification.ExecuteCommand(ModificationCommand.OpenBranch, editorState);
                }
                else
                {
                    promise = APEnvironment.Modification.ExecuteCommand(ModificationCommand.OpenBranch, editorState);
                }
                
                success = promise != null;
                if (!checkOnly && success)
                    UpdateEditorState(promise, editorState);
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Reports whether the target is the only selected path and whether there is nothing to
        /// drop; a null array counts as nothing to drop.
        /// </summary>
        private void GetLinkPreconditions(ILadderElement[] itemsToDrop, EditorState editorState, ILadderPath targetPath,
            out bool targetPartEqualsSelection, out bool containsNoItemsToDrop)
        {
            targetPartEqualsSelection = (editorState.Selection.Length == 1 && editorState.Selection.FirstOrDefault() == targetPath);
            containsNoItemsToDrop = itemsToDrop == null || itemsToDrop.Length == 0;
        }

        /// <summary>
        /// Runs an arbitrary modification command on the part-stripped selection at the given path,
        /// offline only.
        /// </summary>
        public bool ModifyItemByCommand(PELTELOR.ELREVIA.LadderObject.Modification.ModificationCommand command, ILadderPath atPath, bool checkonly)
        {
            if (IsOnline())
                return false;

            bool success;
            EditorState editorState = GetCurrentEditorState(atPath, true);
            var promise = APEnvironment.Modification.ExecuteCommand(command, editorState);
            success = promise != null;
            if (!checkonly && success)
                UpdateEditorState(promise, editorState);
            return success;
        }

        /// <summary>
        /// With two selected paths, the first is the source and the second the drop target. With
        /// one, only OpenBranch is allowed, and that path serves as both. Any other selection
        /// is rejected.
        /// </summary>
        public bool ModifyItemByBranchCommand(ModificationCommand command, bool checkonly)
        {
            if (IsOnline())
                return false;

            bool success;
            // The selection keeps its path parts so the pins or parts picked by the user stay in
            // the state.
            EditorState currentState = GetCurrentEditorState(null, false);
            EditorState editorState;
            ModificationPromise promise;
            // With two paths, the first becomes the source and the second the drop path.
            if(currentState.Selection.Length == 2)
            {
                var selection = new[] { currentState.Selection[0] };
                var dropPath = currentState.Selection[1];
                // The locus is rebuilt from this editor's project handle and object GUID.
                editorState = new EditorState(currentState.DataModel, currentState.IdentificationModel, new Locus(ProjectHandle, ObjectGuid),selection, dropPath);
            }
            else if(currentState.Selection.Length == 1 && command == ModificationCommand.OpenBranch)
            {
                var dropPath = currentState.Selection[0];
                // With one path and OpenBranch, that path is both the selection and the drop path.
                editorState = new EditorState(currentState.DataModel, currentState.IdentificationModel, new Locus(ProjectHandle, ObjectGuid), currentState.Selection, dropPath);
            }
            else
            {
                return false;
            }

            promise = APEnvironment.Modification.ExecuteCommand(command, editorState);
            success = promise != null;
            if (!checkonly && success)
                UpdateEditorState(promise, editorState);
            return success;
        }

        /// <summary>
        /// Replaces the text of the element at the path. It returns nothing, so in check mode the
        /// call has no visible effect.
        /// </summary>
        public void ChangeTextOfItem(string newText, ILadderPath pathOfElement, bool checkonly)
        {
            if (IsOnline())
                return;

            bool success;
            EditorState editorState = GetCurrentEditorState(pathOfElement, false);

            var promise = APEnvironment.Modification.ChangeText(newText, editorState);
            success = promise != null;
            if (!checkonly && success)
                UpdateEditorState(promise, editorState);
        }
        #endregion

        #region Methods for update

        /// <summary>
        /// Builds the editor state from the control's selection. Selected paths whose element, with
        /// the part stripped, no longer exists in the identification model are dropped. The flag
        /// decides whether the kept paths keep their parts.
        /// </summary>
        internal EditorState GetCurrentEditorState(ILadderPath atPath, bool selectionWithoutParts, KindOfEdit kindOfEdit)
        {
            var implObject = this.GetImplementationObject(false);
            var iden = implObject.IdentificationModel;
            ILadderPath[] selectedPaths = _control.GetSelectedElementPaths(selectionWithoutParts);
            var list = new List<ILadderPath>();
            foreach (var path in selectedPaths)
            {
                // Paths whose element cannot be found are skipped, so the state never refers to
                // removed elements.
                if (iden.GetObject(path?.WithoutPart()) == null)
                    continue;
                list.Add(path);
            }
            return new EditorState(
                implObject.DataModel,
                iden,
                new Locus(this.ProjectHandle, this.ObjectGuid),
                list.ToArray(), atPath, kindOfEdit);
        }

        internal EditorState GetCurrentEditorState(ILadderPath atPath, bool selectionWithoutParts)
        {
            // Shortcut that passes KindOfEdit.Undefined.
            return GetCurrentEditorState(atPath, selectionWithoutParts, KindOfEdit.Undefined);
        }

        /// <summary>
        /// Locates a remembered target object in the model produced by a modification. It looks the
        /// object up by identity first, and otherwise by its old position id with sub-position 0.
        /// The end-of-model path is returned unchanged, and any other path gets the old path's part
        /// back. The affected paths of the result become the selection, and null is returned when
        /// no target can be found.
        /// </summary>
        internal EditorState GetEditorStateFromResult(ModificationResult result, object objectToInsertAt, ILadderPath oldPath, long positionId)
        {
            if (result == null || objectToInsertAt == null)
                return null;


            var path = result.IdentificationModel.GetPath(objectToInsertAt);
            if (path == null)
            {
                short part;
                // Fallback when the object itself is not found in the new model.
                path = result.IdentificationModel.Convert(PositionHelper.CombinePosition(positionId, 0), out part);
            }
            bool extendPath = true;
            // The end-of-model target keeps no element part.
            if(EndPath.Equals(oldPath))
            {
                extendPath = false;
                path = EndPath;
            }
            if (path == null)
                return null;

            ILadderPath finalPath;
            if (extendPath)
                finalPath = path.WithPart(oldPath.Part);
            else
                finalPath = path;
            return new EditorState(result.DataModel, result.IdentificationModel, new Locus(this.ProjectHandle, this.ObjectGuid), result.AffectedPaths, finalPath);
        }

        /// <summary>
        /// Runs the promise, wraps the result in an EditAction and registers it with the undo
        /// manager before applying it with Redo. The promise is invoked outside the try, so its
        /// exceptions reach the caller. Errors while applying are reported as a message, and the
        /// action is undone only if it had already been registered. Afterwards the affected paths
        /// are selected, even after an error.
        /// </summary>
        internal ModificationResult UpdateEditorState(ModificationPromise newState, EditorState oldEditorstate)
        {
            if (newState == null)
                return null;

            var result = newState();

            bool actionInvoked = false;
            try
            {
                // The action holds the state from before the edit together with the result.
                IUndoableAction action = new EditAction(this, oldEditorstate, result);

                // Registered before it is applied, so the catch can call Undo to revert a partly
                // applied edit.
                EditorUndoMgr.AddAction(action);
                actionInvoked = true;

                action.Redo();
                this.MessageIndicationController.SetUpdateLanguageModelRequired();
            }
            catch (Exception ex)
            {
                string message = "Error during edit.";
                if (actionInvoked)
                {
                    message += " Last operation was reverted.";
                    EditorUndoMgr.Undo();
                }
                message += Environment.NewLine + ex.Message;
                APEnvironment.Engine.MessageService.Error(message);
            }
            // Runs after success and after a reported error alike.
            _control.SetSelectedPaths(result.AffectedPaths, false, false);
            return result;
        }

        #endregion

        #region Online Mode

        #region IView Event Handling

        /// <summary>
        /// Records visibility. On becoming visible the editor rebuilds its layout and refreshes the
        /// control's online display.
        /// </summary>
        public void OnVisibilityChanged(bool bVisible)
        {
            this.State.Visible = bVisible;
            if (bVisible)
            {
                this.UpdateEditorContent(false);
                _control.AdaptOnlineMode(GetImplementationObject(false).IdentificationModel);
            }
        }

        /// <summary>
        /// Empty body.
        /// </summary>
        public void EnableVisibilityChangeNotification()
        {
        }
        #endregion

        #region IHasOnlineMode, IHasOnlineMode2 & IHasOnlineMode3 Members

        public bool FlowControlEnabled
        {
            // Only stored and returned here.
            get { return _bFlowControlEnabled; }
            set
            {
                _bFlowControlEnabled = value;
            }
        }

        public OnlineState OnlineState
        {
            get
            {
                return _onlineState;
            }
            // A new online state changes the online locus, so a full layout is built, then the
            // control adapts its online display, and finally OnlineStateChanged is raised.
            set
            {
                _onlineState = value;

                UpdateEditorContent(true);
                _control.AdaptOnlineMode(GetImplementationObject(false).IdentificationModel);

                OnOnlineStateChanged(EventArgs.Empty);
            }
        }

        public bool NotifyOnly()
        {
            // Always false.
            return false;
        }

        public bool SelectOnlineState(IOnlineUIServices uiServices, out OnlineState onlineState)
        {
            // The user chooses the state through the UI services for this project and object.
            if (uiServices == null)
                throw new ArgumentNullException("uiServices");

            return uiServices.SelectOnlineState(Editor.ProjectHandle, Editor.ObjectGuid, out onlineState);
        }

        #endregion

        #region OnlineStateChange event
        public event EventHandler<EventArgs> OnlineStateChanged;
        /// <summary>
        /// Raised at the end of the OnlineState setter.
        /// </summary>
        protected virtual void OnOnlineStateChanged(EventArgs e)
        {
            OnlineStateChanged?.Invoke(this, e);
        }
        #endregion
#endregion

        #region Copied form old editor

        #region ISupportsMultiSelection Member
        /// <summary>
        /// Iterator method: the selection is read when the sequence is enumerated, not when the
        /// method is called. Each selected element yields its position id with length 0.
        /// </summary>
        public IEnumerable<SourceRange> GetSelection()
        {
            var selectedelements = this._control.SelectedElements();
            if (selectedelements.Length == 0)
                yield break;

            ILadderImplementationObject impl = this.GetImplementationObject(false);
            foreach (var selectedElement in selectedelements)
            {
                long nPosition = impl.IdentificationModel.Convert(selectedElement.Path, 0);
                yield return new SourceRange(nPosition, 0);
            }
        }

        /// <summary>
        /// Only the first range is used; an empty sequence makes First throw
        /// InvalidOperationException.
        /// </summary>
        public void Select(IEnumerable<SourceRange> selection)
        {
            var sourceRange = selection.First();
            this.Select(sourceRange.Position, sourceRange.Length);
        }
        #endregion
        #region IEditorBasedFindReplace Member
        /// <summary>
        /// Replaces text at an encoded position for find/replace. It needs a writable
        /// implementation object, which is null when online or when no object is available. The
        /// decoded sub-position is the start offset within the element's text, and the change goes
        /// through UpdateEditorState so it can be undone.
        /// </summary>
        public bool UndoableReplace(long nPosition, int nLength, string stReplacement)
        {
            var implObj = this.GetImplementationObject(true);
            if (implObj == null)
                return false;
            var iden = implObj.IdentificationModel;
            var path = iden.Convert(nPosition, out short subpos);
            EditorState currentEditorState = new EditorState(implObj.DataModel, iden,
                new Locus(this.ProjectHandle, this.ObjectGuid), new[] { path }, null);
            var modificationPromise = APEnvironment.Modification.ChangeText(subpos, nLength, stReplacement, currentEditorState);
            if (modificationPromise != null)
            {
                this.UpdateEditorState(modificationPromise, currentEditorState);
                return true;
            }
            return false;
        }
        #endregion
        #region Breakpoints
        protected override void OnHandleCreated(EventArgs e)
        {
            // Once the handle exists, the message controller is initialized and the editor
            // subscribes to the global events.
            base.OnHandleCreated(e);
            if (this.MessageIndicationController != null)
                this.MessageIndicationController.Initialize();
            this.AttachToEvents();
        }
        /// <summary>
        /// Mirrors OnHandleCreated: unsubscribes from the global events and disposes the tooltip.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            if (this.MessageIndicationController != null)
                this.MessageIndicationController.Uninitialize();
            this.DetachFromEvents();

            this._toolTip.Hide(this._control);
            this._toolTip.RemoveAll();
            this._toolTip.Active = false;
            this._toolTip.Dispose();
        }

        /// <summary>
        /// Subscribes to breakpoint, option and bookmark events and to the control's KeyDown.
        /// DetachFromEvents removes the same handlers.
        /// </summary>
        private void AttachToEvents()
        {
            // Breakpoint manager
            APEnvironment.BPMgr.BreakpointSet += this.OnBreakpointSet;
            APEnvironment.BPMgr.BreakpointCleared += this.OnBreakpointCleared;
            APEnvironment.BPMgr.BreakpointChanged += this.OnBreakpointChanged;
            // Option changes
            APEnvironment.OptionStorage.OptionChanged += this.OnOptionChanged;
            //Bookmarks
            APEnvironment.BookmarkMgr.BookmarkSet += this.OnBookmarkSet;
            APEnvironment.BookmarkMgr.BookmarkCleared += this.OnBookmarkCleared;
            // KeyBoardEvents
            this._control.KeyDown += this.OnKeyDown;
        }

        /// <summary>
        /// Removes exactly the handlers added in AttachToEvents.
        /// </summary>
        public void DetachFromEvents()
        {
            // Breakpoint manager
            APEnvironment.BPMgr.BreakpointSet -= this.OnBreakpointSet;
            APEnvironment.BPMgr.BreakpointCleared -= this.OnBreakpointCleared;
            APEnvironment.BPMgr.BreakpointChanged -= this.OnBreakpointChanged;
            // Option changes
            APEnvironment.OptionStorage.OptionChanged -= this.OnOptionChanged;
            // Bookmarks
            APEnvironment.BookmarkMgr.BookmarkSet -= this.OnBookmarkSet;
            APEnvironment.BookmarkMgr.BookmarkCleared -= this.OnBookmarkCleared;
            //KeyBoardEvents
            this._control.KeyDown -= this.OnKeyDown;
        }

        /// <summary>
        /// Reacts only to the option key read by OptionsHelper, and only while the control is not
        /// disposed. It reloads the options and rebuilds the layout fully.
        /// </summary>
        private void OnOptionChanged(object sender, OptionEventArgs e)
        {
            if ((e.OptionKey.Name == OptionsHelper.OptionKey.Name) && !this.Control.IsDisposed)
            {
                UpdateOptions();
                UpdateEditorContent(true);
            }
        }

        /// <summary>
        /// All three breakpoint events lead to the same repaint check.
        /// </summary>
        private void OnBreakpointSet(object sender, BPEventArgs e)
        {
            ChangeBreakPoint(e.Breakpoint);
        }

        private void OnBreakpointCleared(object sender, BPEventArgs e)
        {
            ChangeBreakPoint(e.Breakpoint);
        }

        private void OnBreakpointChanged(object sender, BPEventArgs e)
        {
            ChangeBreakPoint(e.Breakpoint);
        }

        /// <summary>
        /// Repaints the editor and its children, but only when online and only for breakpoints on
        /// this object.
        /// </summary>
        private void ChangeBreakPoint(IBP breakpoint)
        {
            // Breakpoints are only relevant for monitoring view
            if (this.OnlineState.OnlineApplication == Guid.Empty)
                return;
            if (breakpoint.ObjectGuid != this.ObjectGuid)
                return;
            this.Invalidate(true);
        }
        #endregion

        /// <summary>
        /// Called when a drag starts. It snapshots the selection, asks for its delete and runs that
        /// delete right away, only to learn what the model looks like afterwards. The promise
        /// itself is kept, and MoveSelection_Process later applies it through UpdateEditorState.
        /// </summary>
        internal void UpdateDnDCache()
        {
            _cachedEditorStateBeforeDelete = this.GetCurrentEditorState(null, true, KindOfEdit.DnDExisting);
            _cachedDeleteOperation = APEnvironment.Modification.Delete(_cachedEditorStateBeforeDelete);
            // Without a possible delete the cached result is cleared, so a later move fails its
            // precondition check.
            if (_cachedDeleteOperation != null)
                _cachedDeleteResult = _cachedDeleteOperation.Invoke();
            else
                _cachedDeleteResult = null;
        }
        #region keyboard handling
        /// <summary>
        /// Handles special keys
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            
            // Shift combinations are consumed here and never reach the control.
            if (e.Shift)
            {
                e.Handled = true;
                return;
            }
            try
            {
                // Ctrl+PageUp and Ctrl+PageDown fall through to the final else and stay unhandled.
                if (e.KeyCode == Keys.PageUp && !e.Control)
                {
                    this.PageUp();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.PageDown && !e.Control)
                {
                    this.PageDown();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Home)
                {
                    if (!e.Control)
                    {
                        this.SelectFirstElementOfNetwork();
                    }
                    else if (e.Control)
                    {
                        this.SelectFirstNetwork();
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.End)
                {
                    if (!e.Control)
                    {
                        this.SelectLastElementOfNetwork();
                    }
                    else if (e.Control)
                    {
                        this.SelectLastNetwork();
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Handled = false;
                }
            }
            catch
            {
                e.Handled = false;
            }

        }
        /// <summary>
        /// If CTRL + Home, select first network
        /// </summary>
        private void SelectFirstNetwork()
        {
            // Selects the first network by its path with an empty element path. With no networks,
            // the end of the model is selected instead.
            var impl = this.GetImplementationObject(false);
            if (impl?.DataModel != null)
            {
                var networks = impl?.DataModel.Networks;
                if (networks.Any())
                { // Select first network
                    var first = networks.First();
                    var path = APEnvironment.IdentificationService.CreatePath(first.Id, new ushort[] { });
                    _control.ClearSelectedItems();
                    _control.SetSelectedPaths(new[] { path });
                }
                else
                {
                    this.SelectModelLast();
                }
            }
        }
        /// <summary>
        /// If CTRL + End, select the last network
        /// </summary>
        private void SelectLastNetwork()
        {
            // Selects the last network in the same way; with no networks the end of the model is
            // selected.
            var impl = this.GetImplementationObject(false);
            if (impl?.DataModel != null)
            {
                var networks = impl?.DataModel.Networks;
                if (networks.Any())
                { // Select last network
                    var last = networks.Last();
                    var path = APEnvironment.IdentificationService.CreatePath(last.Id, new ushort[] { });
                    _control.ClearSelectedItems();
                    _control.SetSelectedPaths(new[] { path });
                }
                else
                {
                    this.SelectModelLast();
                }
            }
            
        }
        /// <summary>
        /// Selects model last
        /// </summary>
        private void SelectModelLast()
        {
            // Select model last
            var path = LadderEditor.EndPath;
            // Selects EndPath without clearing the previous selection first.
            _control.SetSelectedPaths(new[] { path });
        }
        /// <summary>
        /// If HOME, select the first element of the selected network
        /// </summary>
        private void SelectFirstElementOfNetwork()
        {
            // Selects the element path {0,0} in the primary selection's network. If the primary
            // selection still has an empty element path afterwards, meaning the network itself is
            // selected, the last element is selected instead.
            PointF location;
            // Get networkId from selected element
            var selection = _control.PrimarySelectedElement(out location);
            var selectedPath = selection.Path;
            if (selectedPath != null)
            {
                var networkId = selectedPath.NetworkId;
                if (networkId != String.Empty)
                {
                    // new ushort[2] gives the element path {0,0}.
                    var path = APEnvironment.IdentificationService.CreatePath(networkId, new ushort[2]);
                    _control.SetSelectedPaths(new[] { path }, true);
                }
            }
            selection = _control.PrimarySelectedElement(out location);
            if (selection.Path.ElementPath.Length == 0)
                this.SelectLastElementOfNetwork();
        }
        /// <summary>
        /// If END, select the last element of the selected network or the end of the model resp.
        /// </summary>
        private void SelectLastElementOfNetwork()
        {
            // Get networkId from selected element
            PointF location;
            // Selects the Last part of element path {0} in the primary selection's network, or the
            // end of the model when no network can be found.
            var selection = _control.PrimarySelectedElement(out location);
            var selectedPath = selection.Path;
            if (selectedPath != null)
            {
                var networkId = selectedPath.NetworkId;
                if (networkId != String.Empty)
                {
                    // Element path {0} with the Last part, the end of the rung, in the network of
                    // the primary selection.
                    var path = APEnvironment.IdentificationService.CreatePath(networkId, new ushort[1]).WithPart(LadderPathPart.Last);
                    _control.SetSelectedPaths(new[] { path }, true);
                    return;
                }
            }
            // No network selected: select the end of the model
            this.SelectModelLast();
        }
        /// <summary>
        /// Page up
        /// </summary>
        private void PageUp()
        {
            // Adjust scroll bar position -> PageUp
            int controlHeight = this._control.ClientSize.Height - (2 * SystemInformation.HorizontalScrollBarHeight);
            // AutoScrollPosition reports negative coordinates once scrolled, so Abs gives the
            // offset. With a client height of 600 and a scroll-bar height of 17, one page is 566,
            // so an offset of 1000 becomes 434.
            int currentScrollBarPositionY = Math.Abs(this._control.AutoScrollPosition.Y);
            int newScrollBarPositionY = currentScrollBarPositionY - controlHeight;
            // Clamped at the top of the content.
            if (newScrollBarPositionY <= 0)
                this._control.AutoScrollPosition = new Point(0, 0);
            else
                this._control.AutoScrollPosition = new Point(0, newScrollBarPositionY);
            // If network is visible, select it
            var visibleLadderNetworkIDs = this._control.GetVisibleNetworkIDs();
            // With no network in view, the end of the model is selected.
            if (!visibleLadderNetworkIDs.Any())
                this.SelectModelLast();
            else
            {
                // The previous primary selection is remembered to see whether selecting the top
                // visible network changes anything.
                var current = this._control.PrimarySelectedElement(out var _);
                var newTopNetwork = APEnvironment.IdentificationService.CreatePath(visibleLadderNetworkIDs.First(), Array.Empty<ushort>());
                this._control.ClearSelectedItems();
                this._control.SetSelectedPaths(new[] { newTopNetwork });
                var currentPrimarySelection = this._control.PrimarySelectedElement(out _);
                // Unchanged means that network was already selected, so the selection steps to the
                // preceding network unless it is the first. With networks A, B and C and B at the
                // top, A is selected.
                if (currentPrimarySelection.Path.Equals(current.Path))
                {
                    var impl = this.GetImplementationObject(false);
                    if (impl?.DataModel != null)
                    {
                        var networks = impl?.DataModel.Networks;
                        if (networks.First().Id != currentPrimarySelection.Path.NetworkId)
                        {
                            var networkIndex = Array.FindIndex(networks, network => network.Id == currentPrimarySelection.Path.NetworkId);
                            var newNetworkPath = APEnvironment.IdentificationService.CreatePath(networks[networkIndex - 1].Id, Array.Empty<ushort>());
                            this._control.ClearSelectedItems();
                            this._control.SetSelectedPaths(new[] { newNetworkPath });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Page down
        /// </summary>
        private void PageDown()
        {
            // Adjust scroll bar position -> PageDown
            int controlHeight = this._control.ClientSize.Height - (2 * SystemInformation.HorizontalScrollBarHeight);
            // Same page size as PageUp.
            int currentScrollBarPositionY = Math.Abs(this._control.AutoScrollPosition.Y);
            int newScrollBarPositionY = currentScrollBarPositionY + controlHeight;
            // When one more page would reach the content height, the position is set to that
            // height. With a content height of 2000, a page of 566 and an offset of 1000, 1566 +
            // 566 ≥ 2000, so 2000 is requested.
            if (newScrollBarPositionY + controlHeight >= this._control.AutoScrollMinSize.Height)
            {
                newScrollBarPositionY = this._control.AutoScrollMinSize.Height;
                this._control.AutoScrollPosition = new Point(0, newScrollBarPositionY);
            }
            else 
                this._control.AutoScrollPosition = new Point(0, newScrollBarPositionY);
            // If network is visible, select it
            var visibleLadderNetworkIDs = this._control.GetVisibleNetworkIDs();
            // With no network in view, the end of the model is selected.
            if (!visibleLadderNetworkIDs.Any())
                this.SelectModelLast();
            else
            {
                var current = this._control.PrimarySelectedElement(out var _);
                var newLastNetwork = APEnvironment.IdentificationService.CreatePath(visibleLadderNetworkIDs.Last(), Array.Empty<ushort>());
                this._control.ClearSelectedItems();
                this._control.SetSelectedPaths(new[] { newLastNetwork });
                var currentPrimarySelection = this._control.PrimarySelectedElement(out _);
                // Unchanged means the bottom network was already selected, so the selection steps
                // to the following network unless it is the last.
                if (currentPrimarySelection.Path.Equals(current.Path))
                {
                    var impl = this.GetImplementationObject(false);
                    if (impl?.DataModel != null)
                    {
                        var networks = impl?.DataModel.Networks;
                        if (networks.Last().Id != currentPrimarySelection.Path.NetworkId)
                        {
                            var networkIndex = Array.FindIndex(networks, network => network.Id == currentPrimarySelection.Path.NetworkId);
                            var newNetworkPath = APEnvironment.IdentificationService.CreatePath(networks[networkIndex + 1].Id, Array.Empty<ushort>());
                            this._control.ClearSelectedItems();
                            this._control.SetSelectedPaths(new[] { newNetworkPath });
                        }
                    }
                }
            }
        }
        #endregion

        #region IHasAssociatedOnlineHelpTopic Member

        public string GetOnlineHelpKeyword()
        {
            // No keyword; help is found through GetOnlineHelpUrl.
            return null;
        }

        public string GetOnlineHelpUrl()
        {
            // One topic for editing; another is returned while online.
            var topic = "elrevia_ladder.chm::/_ld_programming_in_ld_editor.htm";
            if (this.IsOnline())
                topic = "elrevia_ladder.chm::/_ld_monitoring_debugging.htm";
            return topic;
        }

        #endregion
        #endregion

        #region Printing
        public IPrintPainterEx CreatePrintPainter(long nPosition, int nLength)
        {
            // Prints the last offline layout; the position and length are not used.
            return new Printer(GetImplementationObject(false), _control, this._offlineLayout);
        }
        #endregion
        #region Bookmarks
        /// <summary>
        /// Moves a bookmark position to its network: any element's position maps to the position id
        /// of its network. A position outside every network gives 0, and any exception returns the
        /// position unchanged.
        /// </summary>
        public long ModifyPositionForBookmark(long nPosition)
        {
            try
            {
                var identificationModel = this.GetImplementationObject(false).IdentificationModel;
                object objectAtPosition = identificationModel.GetObject(nPosition);
                ILadderPath pathAtPosition = identificationModel.GetPath(objectAtPosition);

                if (String.IsNullOrEmpty(pathAtPosition.NetworkId))
                    return 0;

                ILadderPath networkPath = APEnvironment.IdentificationService.CreatePath(pathAtPosition.NetworkId, Array.Empty<ushort>());

                object networkObject = identificationModel.GetObject(networkPath);
                return identificationModel.GetPositionId(networkObject);
            }
            catch
            {
                return nPosition;
            }
        }

        private void OnBookmarkSet(object sender, BookmarkEventArgs e)
        {
            this.RefreshBookmark(e);
        }

        private void OnBookmarkCleared(object sender, BookmarkEventArgs e)
        {
            this.RefreshBookmark(e);
        }

        /// <summary>
        /// Repaints only for bookmarks of this project and object.
        /// </summary>
        private void RefreshBookmark(BookmarkEventArgs e)
        {
            if (e.Bookmark.ObjectGuid != this.ObjectGuid || e.Bookmark.ProjectHandle != this.ProjectHandle)
                return;
            this.Invalidate(true);
        }

        /// <summary>
        /// Clears the bookmark of each selected whole network: a non-empty network id, no part and
        /// an empty element path. Lookup or clearing errors are ignored for that path.
        /// </summary>
        private void UpdateBookmarksOnDelete(EditorState editorState)
        {
            foreach (var path in editorState.Selection)
            {
                if (path == null || String.IsNullOrEmpty(path.NetworkId) || path.Part != LadderPathPart.None || path.ElementPath.Length > 0)
                    continue;
                try
                {
                    object networkObject = editorState.IdentificationModel.GetObject(path);
                    long networkPositionId = editorState.IdentificationModel.GetPositionId(networkObject);

                    APEnvironment.BookmarkMgr.ClearBookmark(ProjectHandle, ObjectGuid, networkPositionId);
                }
                catch { }
            }

        }
        #endregion
        #region tooltip
        public void ShowTooltip(string toolTipText, int x, int y)
        {
            // The tooltip is shown again only when its text changes.
            if (this._lasttoolTipText != toolTipText)
            {
                this._lasttoolTipText = toolTipText;
                this._toolTip.Show(toolTipText, this._control, x, y);
            }
        }

        /// <summary>
        /// Resetting the stored text lets the next ShowTooltip show even the same text again.
        /// </summary>
        public void HideTooltip()
        {
            this._toolTip.Hide(this._control);
            this._lasttoolTipText = String.Empty;
        }

        #endregion
        #region IDisposable Members
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Applies the designer resources to the control and sets font-based scaling.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LadderEditor));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "LadderEditor";
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
