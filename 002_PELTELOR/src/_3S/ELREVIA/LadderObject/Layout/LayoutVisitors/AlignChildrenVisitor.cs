using JetBrains.Annotations;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors
{
    /// <summary>
    /// Aligns children after every child's size is determined
    /// </summary>
    /// <remarks>
    /// The visitor works in post order because every element needs to known its dimensions to position its child
    /// properly depending on its own dimensions and those of the former child.
    /// </remarks>
    internal sealed class AlignChildrenVisitor : LayoutElementVisitorBase
    {
        /// <summary>
        /// Passed on to each element so that its children can be aligned using measured text.
        /// </summary>
        private readonly ITextMeasurementService _tms;

        [PublicAPI]
        public AlignChildrenVisitor([NotNull] ITextMeasurementService tms)
        {
            ExceptionUtil.VerifyNotNull(tms, nameof(tms));
            _tms = tms;
        }

        /// <summary>
        /// Children are aligned first, so a container always works with children whose positions
        /// are already set.
        /// </summary>
        protected override bool IsDescendingVisitor => true;

        #region Visitor implementation

        protected override void DoVisit(ConnectionElement element)
        {
            element.AlignChildren(_tms);
        }

        protected override void DoVisit(ContainerElementBase element)
        {
            element.AlignChildren(_tms);
        }

        /// <summary>
        /// Plain and text elements have no children to align.
        /// </summary>
        protected override void DoVisit(PlainElement element)
        {
        }

        protected override void DoVisit(SocketElement element)
        {
            element.AlignChildren(_tms);
        }

        protected override void DoVisit(StaticTextElement element)
        {
        }

        protected override void DoVisit(DynamicTextElement element)
        {
        }
        #endregion
    }
}
