using System;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors
{
    /// <summary>
    /// Base class for visitors working on <see cref="LayoutElementBase"/> objects to build their layout or calculating their position, dimensions or other aspects.
    /// </summary>
    /// <remarks>
    /// Concrete visitors derived from this base class gradually build the layout for an arbitrary layout element tree. Thereby each of these visitors
    /// sets a feature for a given layout element and its child elements.
    /// For example one visitor takes care of setting sizes and axes and exploring preliminary size dependencies for elements
    /// while another visitor is responsible for aligning child elements properly.
    /// Subsequent visitors do depend on the work performed by their predecessors - i.e. sizes and axes visitors should be evaluated before elements
    /// are aligned. This is because elements can only be aligned when all sizes and axes of child elements are known.
    /// <br/>
    /// The mechanism works because elements know if a layout is already known for them (i.e. during a visitor loop in which they were already
    /// visited). If they do they leave the visitor call untouched while still processing their children - thus each visitor recursively updates
    /// the complete hierarchy of elements.
    /// A brute-force like algorithm in <see cref="GlobalLayoutVisitor"/> executes all visitors until the layout for the original set of layout elements and their children
    /// is complete (i.e. the layout dimensions could be calculated directly for each element) and wont change anymore (i.e. no affecting calculations are made any more).
    /// </remarks>
    public abstract class LayoutElementVisitorBase : ILayoutElementVisitor
    {
        /// <summary>
        /// Indicates whether a visitor's actions are performed on an entity <i>prior</i> (<i>False</i>) or <i>after</i> (<i>True</i>) its children
        /// have been visited, too.
        /// </summary>
        /// <remarks>
        /// A descending visitor (<i>IsDescendingVisitor == True</i>) visits all of an element's children <i>before</i> proceeding with the element itself.
        /// </remarks>
        protected abstract bool IsDescendingVisitor { get; }

        /// <summary>
        /// Will be set to false in a visitation loop if at least one observed value changed - indicates that a
        /// follow-up loop is needed.
        /// </summary>
        public bool CompleteAndStable { get; protected set; } = true;

        protected abstract void DoVisit(ConnectionElement element);

        protected abstract void DoVisit(ContainerElementBase element);

        protected abstract void DoVisit(PlainElement element);

        protected abstract void DoVisit(SocketElement element);

        protected abstract void DoVisit(StaticTextElement element);

        protected abstract void DoVisit(DynamicTextElement element);

        /// <summary>
        /// Containers run their children first when the visitor is descending, then the element
        /// itself.
        /// </summary>
        public void Visit(IConnectionElement element)
        {
            VisitContainer(element);
            VisitElement<ConnectionElement>(element, impl =>
            {
                DoVisit(impl);
            });
        }
        
        public void Visit(IContainerElement element)
        {
            VisitContainer(element);
            VisitElement<ContainerElementBase>(element, impl =>
            {
                DoVisit(impl);
            });
        }

        public void Visit(IPlainElement element)
        {
            VisitElement<PlainElement>(element, impl => { DoVisit(impl); });
        }

        public void Visit(ISocketElement element)
        {
            VisitContainer(element);
            VisitElement<SocketElement>(element, impl => { DoVisit(impl); });
        }

        public void Visit(IStaticTextElement element)
        {
            VisitElement<StaticTextElement>(element, impl => { DoVisit(impl); });
        }

        public void Visit(IDynamicTextElement element)
        {
            VisitElement<DynamicTextElement>(element, impl => { DoVisit(impl); });
        }

        /// <summary>
        /// A non-descending visitor does nothing here, so it never reaches the children.
        /// </summary>
        private void VisitContainer(IEnumerable<ILayoutElementBase> element)
        {
            if (IsDescendingVisitor)
            {
                // A fully laid-out container is skipped together with its whole subtree.
                if (element is LayoutElementBase layoutElement && layoutElement.FullyLayouted)
                    return;

                // handle children first
                foreach (ILayoutElementBase child in element)
                {
                    child.Accept(this);
                }
            }
        }

        private void VisitElement<TImpl>(ILayoutElementBase element, Action<TImpl> action) where TImpl : LayoutElementBase
        {
            if (element is TImpl impl)
            {
                // A fully laid-out element is left unchanged and does not affect the stability
                // flag.
                if (impl.FullyLayouted)
                    return;

                // Dimensions are recorded before and after the action, so that any change to a
                // known value can be detected.
                var snapshotBefore = impl.GetDimensionsSnapshot();

                // perform action i.e. use a visitor on a concrete layout element
                action(impl);

                var snapshotAfter = impl.GetDimensionsSnapshot();

                // value unknown
                if (snapshotAfter.Values.Any(v => !v.HasValue))
                {
                    this.CompleteAndStable = false;
                    return;
                }

                // Only values that were already known before the action are compared; a value
                // known for the first time does not count as a change.
                foreach (var k in snapshotBefore.Keys.Where(k => snapshotBefore[k].HasValue))
                {                
                    snapshotBefore.TryGetValue(k, out var valueBefore);
                    snapshotAfter.TryGetValue(k, out var valueAfter);
                    if (valueBefore != valueAfter)
                    {
                        this.CompleteAndStable = false;
                        return;
                    }
                }
            }
            else
            {
                // Elements whose concrete type does not fit the expected class cannot be laid out
                // by these visitors.
                throw new InvalidOperationException($"Cannot visit elements of type {element.GetType()}");
            }
        }
    }
}
