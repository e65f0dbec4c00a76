using System;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// A base class for shelf elements.
    /// </summary>
    public abstract class ShelfElementBase : ContainerElementBase
    {
        private readonly int[] _childIndicesForWidthDistribution;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShelfElementBase"/> class.
        /// </summary>
        /// <param name="children">The child elements of the container element.</param>
        /// <param name="childIndicesForWidthDistribution">The indices of child elements that will get horizontal space
        /// from extra space, if any exists. May be <c>null</c> or empty if all child elements are fine.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        protected ShelfElementBase(LayoutElementBase[] children, int[]? childIndicesForWidthDistribution, SizeSyncInfo sizeSyncInfo, Identification.ILadderPath path)
            : base(children, sizeSyncInfo, path)
        {
            // Treats null as an empty array, so the elements get no extra width.
            childIndicesForWidthDistribution ??= Array.Empty<int>();

            // Indices must lie within the children array; duplicates are allowed, and a duplicated
            // child receives the extra share twice.
            if (childIndicesForWidthDistribution.Any(i => (i < 0) || (i >= children.Length)))
                throw new ArgumentOutOfRangeException(nameof(childIndicesForWidthDistribution));

            _childIndicesForWidthDistribution = childIndicesForWidthDistribution;
        }

        /// <summary>
        /// Calculates the X coordinates of child elements starting at <c>0</c> as well as their widths (potentially
        /// including additional extra width given by <see cref="_childIndicesForWidthDistribution"/>).
        /// </summary>
        /// <param name="childXs">The resulting X coordinates of child elements.</param>
        /// <param name="childWidths">The resulting widths of child elements.</param>
        protected void CalculateHorizontalAlignment(out float[] childXs, out float[] childWidths)
        {
            childWidths = _children.Select(c => c.Width).ToArray();

            var totalWidth = childWidths.Sum();
            // With no indices this divides by zero and gives infinity or NaN; it is only applied
            // when the guard below holds. For example, a width of 100 with children totalling 80
            // and two indices gives 10 each.
            var widthPerChild = (Width - totalWidth) / _childIndicesForWidthDistribution.Length;
            if ((totalWidth < Width) && (_childIndicesForWidthDistribution.Length > 0))
            {
                foreach (var childIdx in _childIndicesForWidthDistribution)
                    childWidths[childIdx] += widthPerChild;
            }

            // The children follow one another from x = 0 with their widened widths, so the last
            // child ends at this element's width.
            childXs = new float[_children.Length];
            var curX = 0f;
            for (var i = 0; i < childXs.Length; i++)
            {
                childXs[i] = curX;
                curX += childWidths[i];
            }
        }
    }
}
