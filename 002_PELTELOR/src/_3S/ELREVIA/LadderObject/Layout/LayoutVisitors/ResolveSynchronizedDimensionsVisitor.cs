/*
 * Makes an element's width and height equal to those of the elements named in its size-sync info
 * by growing whichever value is smaller to the larger one. Any change clears CompleteAndStable, so
 * GlobalLayoutVisitor runs another round of all its visitors.
 */
using System;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors
{
    /// <summary>
    /// Ensures that each element's width and height is indentical with that elements it's synchronized with.
    /// </summary>
    internal class ResolveSynchronizedDimensionsVisitor : SameActionVisitorBase
    {
        protected override void GeneralVisit(LayoutElementBase element)
        {
            // Synchronize width
            SynchronizeDimension(
                element.SizeSyncInfo.WidthSyncElement,
                el => el.Width,
                (el, w) => el.GrowSize(w, el.Height));

            // Synchronize height
            SynchronizeDimension(
                element.SizeSyncInfo.HeightSyncElement,
                el => el.Height, 
                (el, h) => el.GrowSize(el.Width, h));

            // For example, an element width of 40 and a sync width of 55 give a maximum of 55, so
            // only the element is grown; equal values change nothing and leave the visitor stable.
            void SynchronizeDimension(
                LayoutElementBase syncElement,
                Func<ILayoutElementBase, float> getDimension,
                Action<LayoutElementBase, float> setDimension)
            {
                if (syncElement != null)
                {
                    float currentDimension = getDimension(element);
                    float syncDimension = getDimension(syncElement);

                    // Set dimensions to maximum of both elements
                    var maxDimension = Math.Max(currentDimension, syncDimension);
                    if (maxDimension != currentDimension)
                    {
                        // Writes go through GrowSize and pass the other dimension unchanged.
                        setDimension(element, maxDimension);
                        this.CompleteAndStable = false;
                    }
                    if (maxDimension != syncDimension)
                    {
                        setDimension(syncElement, maxDimension);
                        this.CompleteAndStable = false;
                    }
                }
            }
        }

        /// <summary>
        /// The base class visits a container's children before the container itself.
        /// </summary>
        protected override bool IsDescendingVisitor => true;
    }
}
