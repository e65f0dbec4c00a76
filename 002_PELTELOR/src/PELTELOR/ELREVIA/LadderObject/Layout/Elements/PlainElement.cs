namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// Represents a plain element that does not contain any other element and that does not change its size during the
    /// layouting process (size stays the same in <see cref="SetSizeAndAxes"/>).
    /// </summary>
    public class PlainElement : LayoutElementBase, IPlainElement
    {
        private readonly float _width;
        private readonly float _height;

        /// <summary>
        /// Creates an instance of the <see cref="PlainElement"/> class.
        /// </summary>
        /// <param name="width">The width of the element.</param>
        /// <param name="height">The height of the element.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        public PlainElement(float width = 0, float height = 0, SizeSyncInfo sizeSyncInfo = null, Identification.ILadderPath path = null)
            : base(sizeSyncInfo, path)
        {
            _width = width;
            _height = height;
        }

        #region Overrides of LayoutElementBase

        /// <inheritdoc/>
        public override void Accept(ILayoutElementVisitor visitor) => visitor.Visit(this);

        /// <inheritdoc/>
        public override void SetSizeAndAxes(ITextMeasurementService tms, bool initialCall)
        {
            // The width and height are given in line heights, so 2 by 1 with a line height of 12
            // gives 24 by 12.
            var width = _width * tms.LineHeight;
            var height = _height * tms.LineHeight;

            GrowSize(width, height);
            // The axes are placed at the vertical centre of the final height, which may be larger
            // than the requested one after growth.
            SetAxes(Height / 2, Height / 2);
        }
        #endregion
    }
}
