using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// Represents a horizontal array of elements with the same height. In other words, all elements are stretched
    /// vertically.
    /// </summary>
    public sealed class StretchShelfElement : ShelfElementBase
    {
        /// <summary>
        /// Creates an instance of the <see cref="StretchShelfElement"/> class.
        /// </summary>
        /// <param name="children">The child elements of the container element.</param>
        /// <param name="childIndicesForWidthDistribution">The indices of child elements that will get horizontal space
        /// from extra space, if any exists. May be <c>null</c> or empty if all child elements are fine.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        public StretchShelfElement(LayoutElementBase[] children, int[]? childIndicesForWidthDistribution = null, SizeSyncInfo sizeSyncInfo = null, Identification.ILadderPath path = null)
            : base(children, childIndicesForWidthDistribution, sizeSyncInfo, path)
        { }

        #region Overrides of ShelfElementBase
        /// <inheritdoc/>
        public override void AlignChildren(ITextMeasurementService tms)
        {
            CalculateHorizontalAlignment(out var childXs, out var childWidths);

            // Every child is grown to the full shelf height, so all children share one height.
            var height = Height;
            for (var i = 0; i < _children.Length; i++)
            {
                _children[i].SetPosition(childXs[i], 0);
                _children[i].GrowSize(childWidths[i], height);
            }
        }

        /// <inheritdoc/>
        public override void SetSizeAndAxes(ITextMeasurementService tms, bool initialCall)
        {
            var totalWidth = _children.Sum(c => c.Width);
            var maxHeight = _children.Max(c => c.Height);
            GrowSize(totalWidth, maxHeight);

            // The children are not shifted vertically, so the outer axes are simply the first
            // child's left axis and the last child's right axis.
            SetAxes(_children.QuickFirst().LeftAxis, _children.QuickLast().RightAxis);
        }
        #endregion
    }
}
