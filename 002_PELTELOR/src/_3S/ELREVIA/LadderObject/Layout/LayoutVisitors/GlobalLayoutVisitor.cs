using System;

using JetBrains.Annotations;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors
{
    /// <summary>
    /// Visitor that visits a given LayoutElement recursively to calculate its size, axes and size dependencies and build its layout.
    /// </summary>
    /// <remarks>
    /// GlobalLayoutVisitor executes all visitors on a given LayoutElement (and all its child elements recursively) until its
    /// layout is fully determined.
    /// </remarks>
    public sealed class GlobalLayoutVisitor : SameActionVisitorBase
    {
        private readonly ITextMeasurementService _tms;

        [PublicAPI]
        public GlobalLayoutVisitor([NotNull] ITextMeasurementService tms)
        {
            _tms = tms;
        }

        protected override void GeneralVisit(LayoutElementBase element)
        {
            // The root is placed at the origin, so all positions worked out in the passes are
            // relative to it.
            element.SetPosition(0, 0);

            // determine sizes and axes of all child elements
            bool evaluateInitialSocketOffsets = true;
            bool completeAndStable = false;

            void AcceptVisitor(LayoutElementVisitorBase visitor)
            {
                element.Accept(visitor);

                if (!visitor.CompleteAndStable)
                {
                    completeAndStable = false;
                }
            }

            int iterations = 0;

            // Each round runs all four passes in a fixed order. Any pass that leaves a value
            // unknown or changed clears completeAndStable and forces another round.
            while (!completeAndStable)
            {
                completeAndStable = true;

                // these visitors may not be able to determine a sizeElement's size directly but are able to determine it in the course
                // of another subsequent iteration
                AcceptVisitor(new SizesAndAxesVisitor(_tms, evaluateInitialSocketOffsets));
                AcceptVisitor(new ResolveSynchronizedDimensionsVisitor());
                AcceptVisitor(new AlignChildrenVisitor(_tms));
                AcceptVisitor(new SocketOffsetsVisitor());

                // Initial socket offsets are evaluated only in the first round.
                evaluateInitialSocketOffsets = false;

                iterations++;

                // Guards against layouts that never settle: after 250 rounds an exception is
                // thrown instead of looping forever.
                if (iterations > 250)
                {
                    throw new InvalidOperationException(
                        $"{nameof(GlobalLayoutVisitor)} failed to become stable");
                }
            }
        }

        /// <summary>
        /// This visitor acts only on the element it is handed; the recursion into children is done
        /// by the passes it starts.
        /// </summary>
        protected override bool IsDescendingVisitor => false;
    }
}
