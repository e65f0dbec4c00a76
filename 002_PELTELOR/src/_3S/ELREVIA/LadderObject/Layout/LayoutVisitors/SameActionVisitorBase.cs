/*
 * Routes the DoVisit of every concrete element type to a single GeneralVisit, so a subclass writes
 * one action. LayoutElementVisitorBase still handles child descent, skips fully laid-out elements
 * and compares dimensions before and after.
 */
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors
{
    /// <summary>
    /// Base class for layout visitors performing similar actions on any element type
    /// </summary>
    public abstract class SameActionVisitorBase : LayoutElementVisitorBase
    {
        /// <summary>
        /// Receives the element already typed as LayoutElementBase; it is not called for elements
        /// already marked FullyLayouted.
        /// </summary>
        protected abstract void GeneralVisit(LayoutElementBase element);

        protected override void DoVisit(ConnectionElement element)
        {
            GeneralVisit(element);
        }

        protected override void DoVisit(ContainerElementBase element)
        {
            GeneralVisit(element);
        }

        protected override void DoVisit(PlainElement element)
        {
            GeneralVisit(element);
        }

        protected override void DoVisit(SocketElement element)
        {
            GeneralVisit(element);
        }

        protected override void DoVisit(StaticTextElement element)
        {
            GeneralVisit(element);
        }

        protected override void DoVisit(DynamicTextElement element)
        {
            GeneralVisit(element);
        }
    }
}
