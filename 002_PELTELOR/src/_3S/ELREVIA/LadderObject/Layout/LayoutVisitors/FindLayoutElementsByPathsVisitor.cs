/*
 * Collects the layout elements whose ladder paths match a requested set and records each match's
 * absolute position. The constructor strips the part from each requested path. GeneralVisit then
 * walks the whole tree in pre-order and adds each element's X and Y to its parent's absolute
 * origin, which two parallel stacks hold. Every container is entered whether or not it matched, so
 * a match can sit at any depth. Results are read afterwards through GetResult and
 * AbsolutePositions.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors
{
    public sealed class FindLayoutElementsByPathsVisitor : ILayoutElementVisitor
    {
        /// <summary>
        /// Requested paths with their part removed, so an element matches on its path whatever its
        /// part is; matching uses the path type's own equality.
        /// </summary>
        private readonly ILadderPath[] _pathsToCheckFor;

        /// <summary>
        /// When true, which is the default, matches whose path part is InputPosition,
        /// OutputPosition or EnablePosition are left out of the result.
        /// </summary>
        [PublicAPI]
        public bool SkipPositions { get; set; } = true;

        private readonly List<ILayoutElementBase> _result = new List<ILayoutElementBase>();
        private readonly Stack<float> _xStack = new Stack<float>();
        private readonly Stack<float> _yStack = new Stack<float>();
        

        /// <summary>
        /// Contains pairs of layout element and their absolute positions. Absolute positions are simplified as floats.
        /// </summary>
        private readonly Dictionary<ILayoutElementBase, FloatPair> _absolutePositions = new Dictionary<ILayoutElementBase, FloatPair>();


        // internal due to extern panel
        internal Dictionary<ILayoutElementBase, FloatPair> AbsolutePositions => _absolutePositions;



        public FindLayoutElementsByPathsVisitor(ILadderPath[] pathsToCheckFor)
        {
            ExceptionUtil.VerifyNotNull(pathsToCheckFor, nameof(pathsToCheckFor));

            // A path with a non-empty network id is kept whatever its part is, while one with an
            // empty network id is kept only if its part is Model; both sets are stored without
            // their part.
            IEnumerable<ILadderPath> networkElements = from item in pathsToCheckFor where item.NetworkId != "" select item.WithoutPart();
            IEnumerable<ILadderPath> modelOnlyElements = from modelitem in pathsToCheckFor where modelitem.NetworkId == "" && modelitem.Part == LadderPathPart.Model select modelitem.WithoutPart();
            _pathsToCheckFor = (networkElements ?? Array.Empty<ILadderPath>()).Concat(modelOnlyElements ?? Array.Empty<ILadderPath>()).ToArray();


            // A base origin of 0 is pushed for the root, so a top-level element's absolute
            // position equals its own X and Y.
            _xStack.Push(0);
            _yStack.Push(0);
        }

        public IEnumerable<ILayoutElementBase> GetResult()
        {
            return _result.ToArray();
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

            ILadderPath pathToCheck = element.Path?.WithoutPart();
            if (_pathsToCheckFor.Contains(pathToCheck) && !SkipPositionSelection(element))
            {
                _result.Add(element);
                // Dictionary.Add throws if the same element is matched twice, so one visitor
                // instance serves one traversal.
                _absolutePositions.Add(element, new FloatPair { X = absoluteX, Y = absoluteY });
            }


            // Children are offset from this element's absolute origin: with this element at (10,
            // 5) and a child at X = 3, Y = 2, the child lands at (13, 7); the push and pop around
            // the loop give all siblings the same origin.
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

        private bool SkipPositionSelection(ILayoutElementBase element)
        {
            // Because of missing functionality for drag and drop with StBoxes, they can not be selected
            if (!SkipPositions)
                return false;

            if (element.Path.Part == LadderPathPart.InputPosition
                || element.Path.Part == LadderPathPart.OutputPosition
                || element.Path.Part == LadderPathPart.EnablePosition)
            {
                return true;
            }

            return false;
        }
    }
}
