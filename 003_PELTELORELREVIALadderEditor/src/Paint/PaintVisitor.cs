using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PELTELOR.ELREVIA.LadderEditor.Controls;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    /// <summary>
    /// Walks a layout and hands each visible element to a painter, which schedules the painting;
    /// Dispose paints what was scheduled and releases the GDI objects. Element positions are
    /// relative to their parent, so the walk keeps a stack of absolute origins whose bottom entry
    /// is the scroll position. The graphics must already carry the zoom transform.
    /// </summary>
    internal sealed class PaintVisitor : ILayoutElementVisitor, IDisposable
    {
        private readonly LadderDataModel _dataModel;
        private readonly Graphics _graphics;
        private readonly Font _font;
        private readonly Func<PaintVisitor, Graphics, Font, BasePainter> _createPainter;
        private readonly Stack<PointF> _positionStack = new Stack<PointF>();
        private readonly HashSet<ILayoutElementBase> _selectedElements;
        private readonly ILayoutElementBase _hoveredElement;
        private readonly List<string> _visibleNetworks = new List<string>();
        private Dictionary<string, bool> _outCommentedNetworks;
        /// <summary>
        /// Set for the child being visited when its parent or its previous sibling is a branch
        /// ending in a sink (BranchWithSink): no line leads on from there.
        /// </summary>
        private bool _followsSink;
        /// <summary>
        /// Created when the first element is visited, so a painter can read Layout in its
        /// constructor.
        /// </summary>
        private BasePainter _painter;
        private bool _disposed;

        public PaintVisitor(LadderDataModel dataModel, Graphics g, Font font, Point scrollPosition, Size size, LadderControlBase control)
            : this(dataModel, g, font, scrollPosition, size, control, (visitor, graphics, f) => new ScreenPainter(visitor, graphics, f))
        {
        }

        /// <summary>
        /// Paints with the painter createPainter returns, for example a print painter.
        /// </summary>
        internal PaintVisitor(LadderDataModel dataModel, Graphics g, Font font, Point scrollPosition, Size size, LadderControlBase control,
            Func<PaintVisitor, Graphics, Font, BasePainter> createPainter)
        {
            _dataModel = dataModel;
            _graphics = g;
            _font = font;
            _createPainter = createPainter;
            Control = control;
            float zoom;
            using (var transform = g.Transform)
            {
                zoom = transform.Elements[0];
            }
            if (zoom <= 0)
            {
                zoom = 1f;
            }
            // The graphics scale everything by the zoom, so the visible control area covers
            // size / zoom in the visitor's coordinates.
            Window = new RectangleF(0, 0, size.Width / zoom, size.Height / zoom);
            _positionStack.Push(scrollPosition);
            _selectedElements = new HashSet<ILayoutElementBase>(control?.SelectedElements() ?? new ILayoutElementBase[0]);
            _hoveredElement = control?.HoveredElement;
        }

        /// <summary>
        /// The root element: the first element this visitor was given.
        /// </summary>
        public ILayoutElementBase Layout { get; private set; }

        /// <summary>
        /// The visible area in the visitor's coordinates: from the origin of the scrolled view,
        /// as large as the control divided by the zoom.
        /// </summary>
        public RectangleF Window { get; }

        public GdiObjectCache GdiObjectCache { get; } = new GdiObjectCache();

        /// <summary>
        /// The connection paths painted so far; they stay valid until the visitor is disposed.
        /// </summary>
        public List<GraphicsPath> PaintedPaths { get; } = new List<GraphicsPath>();

        /// <summary>
        /// The painted paths that join the branches of open parallels; each is in PaintedPaths
        /// too.
        /// </summary>
        public List<GraphicsPath> ParallelPaths { get; } = new List<GraphicsPath>();

        /// <summary>
        /// The control painted for; it may be null, which paints no selection and no markers.
        /// </summary>
        internal LadderControlBase Control { get; }

        public void Visit(IConnectionElement element)
        {
            VisitElement(element, null);
        }

        public void Visit(IContainerElement element)
        {
            VisitElement(element, null);
        }

        public void Visit(IPlainElement element)
        {
            VisitElement(element, null);
        }

        public void Visit(ISocketElement element)
        {
            VisitElement(element, null);
        }

        public void Visit(IStaticTextElement element)
        {
            VisitElement(element, element.Lines);
        }

        public void Visit(IDynamicTextElement element)
        {
            VisitElement(element, new[] { _dataModel != null ? element.GetContent(_dataModel) : string.Empty });
        }

        /// <summary>
        /// Paints a registered connection path once more on top of the foreground, after
        /// everything the walk scheduled.
        /// </summary>
        public void ScheduleLatePaint(GraphicsPath path, bool parallel)
        {
            _painter?.SchedulePaintLate(path, parallel);
        }

        /// <summary>
        /// Returns the ids of the networks that were visible in the last walk, in walk order.
        /// </summary>
        public string[] GetCurrentlyVisibleNetworks()
        {
            return _visibleNetworks.ToArray();
        }

        /// <summary>
        /// Tells whether the network the element belongs to is out-commented in the model.
        /// </summary>
        public bool IsElementPartOfOutCommentedNetwork(ILayoutElementBase e)
        {
            string networkId = e?.Path?.NetworkId;
            if (networkId == null || _dataModel == null)
            {
                return false;
            }
            if (_outCommentedNetworks == null)
            {
                _outCommentedNetworks = new Dictionary<string, bool>();
                foreach (var network in _dataModel.Networks)
                {
                    _outCommentedNetworks[network.Id] = network.OutCommented;
                }
            }
            return _outCommentedNetworks.TryGetValue(networkId, out bool outCommented) && outCommented;
        }

        private void VisitElement(ILayoutElementBase element, string[] lines)
        {
            if (Layout == null)
            {
                Layout = element;
                _painter = _createPainter(this, _graphics, _font);
            }
            var origin = _positionStack.Peek();
            var rect = new RectangleF(origin.X + element.X, origin.Y + element.Y, element.Width, element.Height);
            // A culled element takes its children with it, as they lie inside it.
            if (!rect.IntersectsWith(_painter.GetWindowRect()))
            {
                return;
            }
            var path = element.Path;
            if (path != null && path.ElementPath.Length == 0 && !string.IsNullOrEmpty(path.NetworkId) && !_visibleNetworks.Contains(path.NetworkId))
            {
                _visibleNetworks.Add(path.NetworkId);
            }
            PaintElement(element, rect, lines);
            VisitChildren(element, rect);
        }

        private void PaintElement(ILayoutElementBase element, RectangleF rect, string[] lines)
        {
            var attributes = element.RenderingAttributes;
            bool isNetwork = attributes.ContainsKey(GraphicalElement.LaDONetwork);
            if (isNetwork)
            {
                _painter.PaintNetworkBackgrounds(rect, element, element.Path != null);
            }
            _painter.SchedulePaintBackground(element, rect);
            _painter.SchedulePaintBorder(element, rect);
            var modification = attributes.Modification();
            if (modification != Modification.None)
            {
                _painter.PaintModificationOverlay(rect, modification);
            }
            if (attributes.ContainsKey(GraphicalElement.ContainerBitmap))
            {
                _painter.PaintBlockImage(rect, element);
            }
            if (lines != null)
            {
                _painter.SchedulePaintText(element, lines, rect);
            }
            if (element is IConnectionElement connection)
            {
                _painter.PaintConnectionElement(rect, connection);
            }
            PaintGlyph(element, rect);
            if (element.Path != null)
            {
                _painter.SchedulePaintElementMessageIndication(element, rect);
            }
            if (_selectedElements.Contains(element))
            {
                _painter.PaintConditionalSelectionOverlay(rect, true);
            }
            else if (ReferenceEquals(element, _hoveredElement) && !isNetwork)
            {
                _painter.PaintConditionalSelectionOverlay(rect, false);
                if (attributes.Glyph() is Glyph.PositionPoint or Glyph.PositionUp or Glyph.PositionDown or Glyph.PositionLast or Glyph.NetworkBefore or Glyph.PhantomBox)
                {
                    _painter.PaintConditionalPositionOverlay(rect, attributes);
                }
            }
        }

        private void PaintGlyph(ILayoutElementBase element, RectangleF rect)
        {
            var attributes = element.RenderingAttributes;
            switch (attributes.Glyph())
            {
                case Glyph.Contact:
                    _painter.PaintContact(rect, element);
                    break;
                case Glyph.Coil:
                    _painter.PaintCoil(rect, element);
                    break;
                case Glyph.Jump:
                    _painter.PaintJump(rect, element);
                    break;
                case Glyph.ReturnStart:
                    _painter.PaintReturnStart(rect, element);
                    break;
                case Glyph.ReturnEnd:
                    _painter.PaintReturnEnd(rect, element);
                    break;
                case Glyph.PowerRail:
                case Glyph.RightPowerRail:
                case Glyph.RailEnd:
                    _painter.PaintPowerRail(rect, element);
                    break;
                case Glyph.InputConnection:
                case Glyph.VerticalLine:
                    _painter.PaintInputConnection(rect, element);
                    break;
                case Glyph.OutputConnection:
                case Glyph.VerticalLinePartedIn:
                    _painter.PaintOutputConnection(rect, element);
                    break;
                case Glyph.ParallelOpen:
                case Glyph.ParallelClosed:
                    _painter.PaintParallel(rect, element);
                    break;
                case Glyph.PositionPoint:
                    // Insertion points sit on the line they insert into, so the line runs through.
                    _painter.PaintConnection(rect.X, rect.Right, rect.Y + element.LeftAxis);
                    _painter.PaintPositionPoint(rect, element);
                    break;
                case Glyph.NetworkBefore:
                    _painter.PaintPositionPoint(rect, element);
                    break;
                case Glyph.PositionUp:
                    _painter.PaintPositionUp(rect, element);
                    break;
                case Glyph.PositionDown:
                    _painter.PaintPositionDown(rect, element);
                    break;
                case Glyph.PositionLast:
                    // The line of a sequence runs on to its end, unless the sequence ends in a
                    // sink such as a coil.
                    if (!_followsSink)
                    {
                        _painter.PaintConnection(rect.X, rect.Right, rect.Y + element.LeftAxis);
                    }
                    _painter.PaintPositionLast(rect, element);
                    break;
                case Glyph.PhantomBox:
                    _painter.PaintPositionLast(rect, element);
                    break;
                case Glyph.Bookmark:
                    if (element.Path != null && Control?.GetEditorStateShowBookmarksForPath(element.Path) == true)
                    {
                        _painter.PaintConditionalPositionOverlay(rect, attributes);
                    }
                    break;
                case Glyph.Breakpoint:
                case Glyph.LineHorizontal:
                    _painter.PaintBreakpoint(rect, element);
                    break;
            }
        }

        private void VisitChildren(ILayoutElementBase element, RectangleF rect)
        {
            if (!(element is IEnumerable<ILayoutElementBase> children))
            {
                return;
            }
            _positionStack.Push(rect.Location);
            bool parentIsSink = element.RenderingAttributes.BranchWithSink();
            ILayoutElementBase previous = null;
            foreach (var child in children)
            {
                _followsSink = parentIsSink || (previous != null && previous.RenderingAttributes.BranchWithSink());
                // A parallel branch ending in a sink gets no connector after it.
                if (!(_followsSink && child.RenderingAttributes.Glyph() == Glyph.InputConnection))
                {
                    child.Accept(this);
                }
                previous = child;
            }
            _positionStack.Pop();
        }

        /// <summary>
        /// Paints everything scheduled, in layer order, then disposes the painted paths and the
        /// GDI objects.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            try
            {
                _painter?.Flush();
            }
            finally
            {
                _painter?.Dispose();
                PaintedPaths.Clear();
                ParallelPaths.Clear();
                GdiObjectCache.Dispose();
            }
        }
    }
}
