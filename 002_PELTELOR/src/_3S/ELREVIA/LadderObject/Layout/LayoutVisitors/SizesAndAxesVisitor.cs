using JetBrains.Annotations;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors
{
    /// <summary>
    /// Determines sizes and axes of layout elements and explores size and axes dependencies.
    /// </summary>
    /// <remarks>
    /// The visitor works in post order because every element needs to known the sizes of its child elements first.
    /// The visitor also establishes size dependencies to avoid additional in-depth element visitation needed for relaying sizes and axes in the course of
    /// aligning the layout.
    /// </remarks>
    internal sealed class SizesAndAxesVisitor : LayoutElementVisitorBase
    {
        private readonly ITextMeasurementService _tms;
        /// <summary>
        /// Is true only in the first round of the global layout loop.
        /// </summary>
        private readonly bool _initialCall;

        [PublicAPI]
        public SizesAndAxesVisitor([NotNull] ITextMeasurementService tms, bool initialCall)
        {
            ExceptionUtil.VerifyNotNull(tms, nameof(tms));

            _tms = tms;
            _initialCall = initialCall;
        }

        /// <summary>
        /// Children are sized first, because a container's size depends on the sizes of its
        /// children.
        /// </summary>
        protected override bool IsDescendingVisitor => true;

        #region Visitor implementation routines
        protected override void DoVisit(ConnectionElement element)
        {
            element.SetSizeAndAxes(_tms, _initialCall);
        }

        protected override void DoVisit(ContainerElementBase element)
        {
            element.SetSizeAndAxes(_tms, _initialCall);
        }

        protected override void DoVisit(PlainElement element)
        {
            element.SetSizeAndAxes(_tms, _initialCall);
        }

        protected override void DoVisit(SocketElement element)
        {
            element.SetSizeAndAxes(_tms, _initialCall);
        }

        protected override void DoVisit(StaticTextElement element)
        {
            element.SetSizeAndAxes(_tms, _initialCall);
        }

        protected override void DoVisit(DynamicTextElement element)
        {
            element.SetSizeAndAxes(_tms, _initialCall);
        }
        #endregion
    }
}
