/*
 * Hit-tests one point against a layout tree. GeneralVisit builds each element's absolute rectangle
 * from a stack of parent origins and records the element when that rectangle contains the point.
 * It enters only containers that were hit, so the recorded chain runs from outermost to innermost.
 * GetResult returns that chain reversed, without elements that lack a path, and
 * GetAbsoluteKoordsFromResult looks up the stored origins.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors
{
    public sealed class FindVisitor : ILayoutElementVisitor
    {
        private readonly float _x;
        private readonly float _y;
        private readonly List<ILayoutElementBase> _result = new List<ILayoutElementBase>();
        private readonly Stack<float> _xStack = new Stack<float>();
        private readonly Stack<float> _yStack = new Stack<float>();

        private readonly Dictionary<ILayoutElementBase, Tuple<float, float>> _absolutePositions = new Dictionary<ILayoutElementBase, Tuple<float, float>>();


        public FindVisitor(float x, float y)
        {
            _x = x;
            _y = y;
            _xStack.Push(0);
            _yStack.Push(0);
        }

        public IEnumerable<ILayoutElementBase> GetResult()
        {
            // The innermost hit comes first; elements without a path are dropped here, but their
            // children were still searched during the visit.
            return _result.Where(e => e.Path != null).Reverse();
        }

        public bool GetAbsoluteKoordsFromResult(ILayoutElementBase element, out float x, out float y)
        {
            // Returns false with -1 for both coordinates when the element is null or was not hit.
            x = -1;
            y = -1;
            if (element == null)
            {
                return false;
            }
            if (_absolutePositions.TryGetValue(element, out Tuple<float, float> ab))
            {
                x = ab.Item1;
                y = ab.Item2;
                return true;
            }
            return false;
        }

        public void Visit(IConnectionElement element)
        {
            GeneralVisit(element);
        }

        public void Visit(IContainerElement element)
        {
            GeneralVisit(element);
        }

        public void Visit(IPlainElement element)
        {
            GeneralVisit(element);
        }

        public void Visit(ISocketElement element)
        {
            GeneralVisit(element);
        }

        public void Visit(IStaticTextElement element)
        {
            GeneralVisit(element);
        }

        public void Visit(IDynamicTextElement element)
        {
            GeneralVisit(element);
        }

        private void GeneralVisit(ILayoutElementBase element)
        {
            // only visit if point is in element
            float GetAbsoluteX()
            {
                return _xStack.Peek() + element.X;
            }

            float GetAbsoluteY()
            {
                return _yStack.Peek() + element.Y;
            }

            float absoluteX = GetAbsoluteX();
            float absoluteY = GetAbsoluteY();

            // Bounds are half-open: an element at X = 10 with width 20 contains x from 10 up to
            // but not including 30, so a point on the shared edge of two side-by-side siblings
            // hits only the right one.
            if (_x >= absoluteX && _x < (absoluteX + element.Width) && _y >= absoluteY && _y < (absoluteY + element.Height))
            {
                _result.Add(element);
                _absolutePositions.Add(element, new Tuple<float, float>(absoluteX, absoluteY));

                // A container that was not hit is never entered, so its children are not tested;
                // overlapping siblings that both contain the point are all recorded.
                if (element is IEnumerable<ILayoutElementBase> container)
                {
                    _xStack.Push(absoluteX);
                    _yStack.Push(absoluteY);
                    foreach (ILayoutElementBase child in container)
                    {
                        child.Accept(this);
                    }
                    _xStack.Pop();
                    _yStack.Pop();
                }
            }
        }
    }
}
