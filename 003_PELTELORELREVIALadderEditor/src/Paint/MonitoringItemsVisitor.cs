using PELTELOR.ELREVIA.LadderEditor.Controls;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    /// <summary>
    /// Walks a layout after the MonitoringPrepareVisitor and creates the monitoring items: a watch
    /// box for each operand's monitoring text (shared with its contact or coil), one for each EN/ENO pin, and
    /// activates each watch line at the rectangle of the element it starts from.
    /// </summary>
    internal sealed class MonitoringItemsVisitor : ILayoutElementVisitor, IDisposable
    {
        private readonly Stack<PointF> _positionStack = new Stack<PointF>();
        private readonly LadderControl _control;
        private readonly HashSet<ILadderPath> _contactsAndCoilPaths;
        private readonly HashSet<ILadderPath> _enEnoPaths;

        public MonitoringItemsVisitor(PointF scrollPosition, LadderControl control, ILadderPath[] contactsAndCoilPaths, ILadderPath[] enEnoPaths)
        {
            _positionStack.Push(scrollPosition);
            _control = control;
            _contactsAndCoilPaths = new HashSet<ILadderPath>(contactsAndCoilPaths);
            _enEnoPaths = new HashSet<ILadderPath>(enEnoPaths);
        }

        public void Visit(IConnectionElement element)
        {
            CommonVisit(element);
        }

        public void Visit(IContainerElement element)
        {
            CommonVisit(element);
        }

        public void Visit(IPlainElement element)
        {
            CommonVisit(element);
        }

        public void Visit(ISocketElement element)
        {
            CommonVisit(element);
        }

        public void Visit(IStaticTextElement element)
        {
            CommonVisit(element);
        }

        public void Visit(IDynamicTextElement element)
        {
            CommonVisit(element);
        }

        private void CommonVisit(ILayoutElementBase element)
        {
            var current = _positionStack.Peek();
            var rect = new RectangleF(current.X + element.X, current.Y + element.Y, element.Width, element.Height);
            var monitoring = _control.InlineMonitoring;
            var path = element.Path;
            if (path != null)
            {
                if (path.Part == LadderPathPart.MonitoringText)
                {
                    // The value of an operand shows in its monitoring text; the operand of a contact
                    // or coil shares its box with the glyph, which shows the value as its colour.
                    var owner = path.WithoutPart().GetParent();
                    monitoring.CreateOperandWatchBox(path, owner != null && _contactsAndCoilPaths.Contains(owner) ? owner : null);
                }
                else if (_enEnoPaths.Contains(path))
                {
                    monitoring.CreateExpressionWatchBox(path, null);
                }
                monitoring.GetExpWatchLineStart(path)?.Activate(rect, false);
            }

            if (element is IEnumerable<ILayoutElementBase> children)
            {
                _positionStack.Push(rect.Location);
                foreach (var child in children.ToArray())
                {
                    child.Accept(this);
                }
                _positionStack.Pop();
            }
        }

        public void Dispose()
        {
            _positionStack.Clear();
        }
    }
}
