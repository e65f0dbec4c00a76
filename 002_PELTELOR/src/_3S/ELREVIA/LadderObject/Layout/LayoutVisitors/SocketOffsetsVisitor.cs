/*
 * Asks each SocketElement to set its socket offsets; every other element type is a no-op.
 */
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors
{
    /// <summary>
    /// Sets offsets for positioned sockets depending on axes
    /// </summary>
    internal sealed class SocketOffsetsVisitor : LayoutElementVisitorBase
    {
        protected override void DoVisit(SocketElement element)
        {
            element.SetSocketOffsets();
        }

        protected override void DoVisit(ConnectionElement element)
        {
        }

        protected override void DoVisit(ContainerElementBase element)
        {
        }

        protected override void DoVisit(PlainElement element)
        {
        }

        protected override void DoVisit(StaticTextElement element)
        {
        }

        protected override void DoVisit(DynamicTextElement element)
        {
        }

        /// <summary>
        /// Because it descends, it still walks through containers that are not yet fully laid out
        /// to reach nested sockets, and the base dimension check runs on each visited element,
        /// no-op ones included.
        /// </summary>
        protected override bool IsDescendingVisitor => true;
    }
}
