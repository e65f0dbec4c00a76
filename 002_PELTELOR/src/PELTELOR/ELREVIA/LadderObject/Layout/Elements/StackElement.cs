using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// Represents a vertical array of elements with the same horizontalAxis. In other words, all elements' axes are on the
    /// same height, which means that some elements get shifted left or right and thus take up more vertical space.
    /// </summary>
    public sealed partial class StackElement : ContainerElementBase
    {
        private readonly int _leftAxisIndex;
        private readonly int _rightAxisIndex;
        private readonly float _horizontalPadding;
        private readonly float _verticalPadding;

        /// <summary>
        /// Creates an instance of the <see cref="StackElement"/> class.
        /// </summary>
        /// <param name="children">The child elements, from top to bottom.</param>
        /// <param name="leftAxisIndex">The index of the child that supplies the left axis.</param>
        /// <param name="rightAxisIndex">The index of the child that supplies the right axis.</param>
        /// <param name="horizontalPadding">The padding left and right, in line heights.</param>
        /// <param name="verticalPadding">The padding above and below, in line heights.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        public StackElement(LayoutElementBase[] children, int leftAxisIndex = 0, int rightAxisIndex = 0, float horizontalPadding = 0,
            float verticalPadding = 0, SizeSyncInfo sizeSyncInfo = null, Identification.ILadderPath path = null)
            : base(children, sizeSyncInfo, path)
        {
            _leftAxisIndex = leftAxisIndex;
            _rightAxisIndex = rightAxisIndex;
            _horizontalPadding = horizontalPadding;
            _verticalPadding = verticalPadding;
        }

        #region Overrides of ContainerElementBase
        /// <inheritdoc/>
        public override void AlignChildren(ITextMeasurementService tms)
        {
            var childYs = CalculateAlignment(tms);

            // Every child is stretched to the inner width between the horizontal paddings.
            var childWidth = Width - 2 * _horizontalPadding * tms.LineHeight;
            for (int i = 0; i < _children.Length; i++)
            {
                _children[i].SetPosition(_horizontalPadding * tms.LineHeight, childYs[i]);
                _children[i].GrowSize(childWidth, _children[i].Height);
            }
        }

        /// <inheritdoc/>
        public override void SetSizeAndAxes(ITextMeasurementService tms, bool initialCall)
        {
            var childYs = CalculateAlignment(tms);

            // Only the left and right padding are added to the width. The bottom padding is added
            // here, and the top padding is already contained in the first child's Y.
            var maxWidth = _children.Max(c => c.Width) + 2 * _horizontalPadding * tms.LineHeight;
            var maxHeight = childYs.QuickLast() + _children.QuickLast().Height + _verticalPadding * tms.LineHeight;
            GrowSize(maxWidth, maxHeight);

            // The axis indices pick which child supplies each outer axis, offset by that child's
            // Y.
            SetAxes(childYs[_leftAxisIndex] + _children[_leftAxisIndex].LeftAxis, childYs[_rightAxisIndex] + _children[_rightAxisIndex].RightAxis);
        }
        #endregion

        public float[] CalculateAlignment(ITextMeasurementService tms)
        {
            var childYs = new float[_children.Length];
            // Children are stacked from the top padding downwards with no gap between them.
            var curY = _verticalPadding * tms.LineHeight;

            for (var i = 0; i < _children.Length; i++)
            {
                childYs[i] = curY;
                curY += _children[i].Height;
            }

            return childYs;
        }
    }
}
