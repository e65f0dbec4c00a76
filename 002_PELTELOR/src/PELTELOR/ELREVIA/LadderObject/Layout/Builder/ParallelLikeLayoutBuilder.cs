/*
 * Base builder for parallel-style elements. It builds each configured branch, slots pre-built
 * items in by index, and gives branches an end connector where needed. The result is stacked with
 * the subclass glyph beside an insertion or breakpoint stack. Subclasses supply the glyph and
 * whether every branch ends in a connection. Callers run Setup before Build, and set
 * BPCheckDelegate and _registeredPathNavs beforehand for a breakpoint slot to be drawn and for
 * navigation entries to be recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Builder.Setup;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    /// <summary>
    ///   Abstract class for parallel-like layout building
    /// </summary>
    public abstract class ParallelLikeLayoutBuilder<TLayoutBuilder> : ILayoutBuilder<TLayoutBuilder, ParallelLikeLayoutBuilder<TLayoutBuilder>.ISetup, AxisShelfElement>
        where TLayoutBuilder : ParallelLikeLayoutBuilder<TLayoutBuilder>
    {
        public interface ISetup : IAnyElementListSetup<ISetup>
        {
            ISetup WithBreakPointsIf(bool condition);
        }

        private sealed class SetupData : AnyElementListSetupDataBase<ISetup>, ISetup
        {
            public ILadderPath Path { get; private set; }
            public bool DrawBreakpoints { get; private set; }

            public SetupData(LayoutOptions options)
                : base(options)
            {
            }

            /// <summary>
            /// Only switches breakpoint drawing on; false leaves an earlier true in place.
            /// </summary>
            public ISetup WithBreakPointsIf(bool condition)
            {
                if (condition)
                    DrawBreakpoints = true;

                return this;
            }
        }

        private readonly SetupData _setup;
        private readonly ILadderPath _path;
        /// <summary>
        /// When null, RegisterNavigation does nothing; when set, each Build adds four entries keyed
        /// by this builder's part paths.
        /// </summary>
        internal Dictionary<ILadderPath, PathNavigationItem> _registeredPathNavs;

        protected abstract RenderingAttributes.Glyph Glyph { get; }
        protected abstract bool EndGlyphWithConnection { get; }

        /// <summary>
        /// Asked with the builder's path whether a breakpoint may sit here; when unset no
        /// breakpoint element is built.
        /// </summary>
        internal LayoutHelper.CanSetBreakpointAtPositionDelegate BPCheckDelegate { get; set; }

        protected ParallelLikeLayoutBuilder(LayoutOptions options)
        {
            _setup = new SetupData(options);
        }

        protected ParallelLikeLayoutBuilder(LayoutOptions options, ILadderPath path)
        {
            _path = path;
            _setup = new SetupData(options);
        }

        #region ILayoutBuilder Members

        public AxisShelfElement Build()
        {
            // Branch builders run in registration order. Pre-built items are inserted afterwards
            // in their own order, so each insertion shifts the items after it. With built branches
            // A and B, X at 0 and then Y at 2 give X, A, Y, B. List.Insert throws when an index
            // exceeds the current count.
            var list = _setup.BuildFuncs.Select(buildFunc => buildFunc()).ToList();

            foreach (var position in _setup.PreBuiltItems)
            {
                list.Insert(position.Item2, position.Item1);
            }

            if (list.Count == 0)
            {
                // An element with no branches still gets a 1 by 1.5 placeholder, so the stack is
                // never empty.
                list.Add(new PlainElement(1, 1.5f, null, null));
            }
            else
            {
                var newContentList = new List<LayoutElementBase>();
                foreach (var branch in list)
                {
                    // Only container branches have a last item; other branches never get an end
                    // connector and are added unchanged.
                    var lastBranchSequenceItem = (branch as ContainerElementBase)?.LastOrDefault();

                    // With EndGlyphWithConnection false, only the first branch can end in a
                    // connector, and only when neither it nor its last item carries
                    // OverrideIsOnTop; with three container branches that is the first one alone.
                    var shouldEndInConnector =
                        EndGlyphWithConnection
                        || ParallelOpenThatShouldHaveConnectedLastElement(branch, list, lastBranchSequenceItem);

                    lastBranchSequenceItem?.RenderingAttributes.AddIf(RenderingAttributes.GraphicalElement.AddEndLine, shouldEndInConnector);

                    if (lastBranchSequenceItem != null && shouldEndInConnector)
                    {
                        // The branch is wrapped in an axis shelf with a 1 by 1 InputConnection
                        // glyph after it, matching the AddEndLine attribute set on its last item
                        // just above.
                        var plainEl = new PlainElement(1, 1, null, null);
                        plainEl.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.InputConnection);
                        var axisEl = new AxisShelfElement(new LayoutElementBase[] { branch, plainEl }, new[] { 1 }, null, null);
                        newContentList.Add(axisEl);
                    }
                    else
                    {
                        newContentList.Add(branch);
                    }
                }
                list = newContentList;
            }

            // Built from the rewritten list, so wrapped branches replace their originals.
            var stackElement = new StackElement(list.ToArray(), 0, 0, 1f, 0f, null, _path);
            stackElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, Glyph);

            var posPath = _path?.WithPart(LadderPathPart.Before);

            LayoutElementBase insertionStack;
            // A breakpoint slot needs DrawBreakpoints, a delegate and the delegate's approval for
            // this path. Otherwise the standard insertion stack is used: its up arrow is hidden
            // whenever breakpoints are drawn, and its down slot has neither path nor glyph.
            if (IsBreakPointPossible())
            {
                LayoutElementBase insertArrow = LayoutHelper.BuildPlainPositionElement(posPath);
                LayoutElementBase breakpoint = new FixedPlainElement(1, 1f, _path?.WithPart(LadderPathPart.MonitoringBreakpoint));
                breakpoint.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.Breakpoint);
                
                insertionStack = new StackElement(new LayoutElementBase[] { breakpoint, insertArrow }, 1, 1);
            }
            else
            {
                insertionStack = LayoutHelper.BuildInsertionStack(
                    _path?.WithPart(LadderPathPart.Above),
                    LayoutHelper.BuildPlainPositionElement(posPath),
                    null,
                    _setup.DrawBreakpoints,
                    true);
            }
            AxisShelfElement axisShelfElement = new AxisShelfElement(new LayoutElementBase[] { insertionStack, stackElement });

            RegisterNavigation();

            return axisShelfElement;
        }

        /// <summary>
        /// Short-circuit evaluation calls the delegate only when breakpoints are enabled and the
        /// delegate is set; it may receive a null path.
        /// </summary>
        private bool IsBreakPointPossible()
        {
            return _setup.DrawBreakpoints &&
                   BPCheckDelegate != null &&
                   BPCheckDelegate(_path);
        }

        /// <summary>
        /// All four entries take the Before path as first argument and the path descended by 0, 0
        /// as fourth. The fifth and sixth arguments link the breakpoint, Above and Before parts,
        /// and the None part leads to Above. The breakpoint entry is registered even when no
        /// breakpoint element was built. Dictionary.Add throws if a key is already present.
        /// </summary>
        private void RegisterNavigation()
        {
            if (_path != null && _registeredPathNavs != null)
            {
                var breakPointPath = _path.WithPart(LadderPathPart.MonitoringBreakpoint);
                var insPath = _path.WithPart(LadderPathPart.Above);
                var posPath = _path.WithPart(LadderPathPart.Before);
                var connPath = _path.WithPart(LadderPathPart.None);

                _registeredPathNavs.Add(breakPointPath, new PathNavigationItem(posPath, breakPointPath, null, _path.Descend(new ushort[] { 0, 0 }), null, insPath));
                _registeredPathNavs.Add(posPath, new PathNavigationItem(posPath, posPath, null, _path.Descend(new ushort[] { 0, 0 }), insPath, null));
                _registeredPathNavs.Add(insPath, new PathNavigationItem(posPath, insPath, null, _path.Descend(new ushort[] { 0, 0 }), breakPointPath, posPath));
                _registeredPathNavs.Add(connPath, new PathNavigationItem(posPath, connPath, null, _path.Descend(new ushort[] { 0, 0 }), insPath, null));
            }
        }

        #endregion

        /// <summary>
        /// Applies the action to the setup at once and returns the builder as its concrete type for
        /// chaining; the cast succeeds only when the runtime object is a TLayoutBuilder.
        /// </summary>
        public TLayoutBuilder Setup(Action<ISetup> action)
        {
            action(_setup);
            return (TLayoutBuilder)this;
        }

        /// <summary>
        /// True only for the first branch in the list when neither the branch nor its last item has
        /// OverrideIsOnTop; a null last item counts as not having it.
        /// </summary>
        private bool ParallelOpenThatShouldHaveConnectedLastElement(LayoutElementBase branch, List<LayoutElementBase> contentList, ILayoutElementBase lastSequenceItem)
        {
            if (branch != null && branch == contentList.FirstOrDefault())
            {
                if (!branch.RenderingAttributes.ContainsKey(RenderingAttributes.GraphicalElement.OverrideIsOnTop) && lastSequenceItem?.RenderingAttributes.ContainsKey(RenderingAttributes.GraphicalElement.OverrideIsOnTop) != true)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
