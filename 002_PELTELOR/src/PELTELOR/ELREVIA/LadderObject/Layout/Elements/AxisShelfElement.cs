using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// Represents a horizontal array of elements with the same axis. In other words, all elements' axes are on the same
    /// height, which means that some elements get shifted up or down and thus take up more vertical space.
    /// </summary>
    public sealed class AxisShelfElement : ShelfElementBase
    {
        /// <summary>
        /// Creates an instance of the <see cref="AxisShelfElement"/> class.
        /// </summary>
        /// <param name="children">The child elements of the container element.</param>
        /// <param name="childIndicesForWidthDistribution">The indices of child elements that will get horizontal space
        /// from extra space, if any exists. May be <c>null</c> or empty if all child elements are fine.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        public AxisShelfElement(LayoutElementBase[] children, int[]? childIndicesForWidthDistribution = null, SizeSyncInfo sizeSyncInfo = null, Identification.ILadderPath path = null)
            : base(children, childIndicesForWidthDistribution, sizeSyncInfo, path)
        { }

        #region Overrides of ShelfElementBase
        /// <inheritdoc/>
        public override void AlignChildren(ITextMeasurementService tms)
        {
            CalculateHorizontalAlignment(out var childXs, out var childWidths);
            // Each child keeps its own height; only the width is stretched to the distributed
            // share.
            CalculateVerticalAlignment(out var childYs, out _);

            for (var i = 0; i < _children.Length; i++)
            {
                _children[i].SetPosition(childXs[i], childYs[i]);
                _children[i].GrowSize(childWidths[i], _children[i].Height);
            }
        }

        /// <inheritdoc/>
        public override void SetSizeAndAxes(ITextMeasurementService tms, bool initialCall)
        {
            CalculateVerticalAlignment(out var childYs, out var childBottoms);

            // The sum of the widths is the element's width, since children are laid out side by
            // side without gaps.
            var maxWidth = _children.Sum(c => c.Width);
            var maxHeight = childBottoms.Max();
            GrowSize(maxWidth, maxHeight);

            // The outer axes come from the first child's left axis and the last child's right axis
            // after shifting.
            var leftAxis = childYs.QuickFirst() + _children.QuickFirst().LeftAxis;
            var rightAxis = childYs.QuickLast() + _children.QuickLast().RightAxis;
            SetAxes(leftAxis, rightAxis);
        }

        /// <summary>
        /// Each child is placed so that its left axis lines up with the previous child's right
        /// axis, which lets children with different left and right axes form a step. For example,
        /// with axes (5,5) and (2,8) the second child starts at y = 3.
        /// </summary>
        private void CalculateVerticalAlignment(out float[] childYs, out float[] childBottoms)
        {
            childYs = new float[_children.Length];
            childBottoms = new float[_children.Length];

            for (var i = 0; i < _children.Length; i++)
            {
                if (i == 0)
                    childYs[0] = -_children[i].LeftAxis;
                else
                    childYs[i] = childYs[i - 1] + _children[i - 1].RightAxis - _children[i].LeftAxis;

                childBottoms[i] = childYs[i] + _children[i].Height;
            }

            // The first pass can give negative Ys; shifting by the minimum makes the topmost child
            // start at 0, so the height is the lowest bottom.
            var minY = childYs.Min();
            for (var i = 0; i < _children.Length; i++)
            {
                childYs[i] -= minY;
                childBottoms[i] -= minY;
            }
        }
        #endregion
    }
}
