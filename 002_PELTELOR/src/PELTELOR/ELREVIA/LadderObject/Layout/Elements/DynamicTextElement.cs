using System;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// Represents a text element containing text whose value can change over time.
    /// </summary>
    public sealed class DynamicTextElement : TextElementBase, IDynamicTextElement
    {
        /// <summary>
        /// Called with the data model and this element's path each time the content is requested,
        /// so the text can change between redraws without another layout pass.
        /// </summary>
        private readonly Func<LadderDataModel, Identification.ILadderPath, string> _getContentFunc;

        /// <summary>
        /// Creates an instance of the <see cref="DynamicTextElement"/> class.
        /// </summary>
        /// <param name="getContentFunc">A function that returns text for this element. If different text is returned on
        /// subsequent calls, this is reflected when redrawing the element.</param>
        /// <param name="maxAvgChars">The maximum number of characters that a line of text can contain, given proportional
        /// font metrics.</param>
        /// <param name="axisAlignment">The vertical alignment of the text element. Does not have an effect if the element
        /// contains only one line of text.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="getContentFunc"/> is <c>null</c>.</exception>
        public DynamicTextElement(Func<LadderDataModel, Identification.ILadderPath, string> getContentFunc,
            float maxAvgChars, AxisAlignment axisAlignment, SizeSyncInfo sizeSyncInfo, Identification.ILadderPath path)
            : base(maxAvgChars, 1, null, axisAlignment, sizeSyncInfo, path)
        {
            Util.ExceptionUtil.VerifyNotNull(getContentFunc, nameof(getContentFunc));

            _getContentFunc = getContentFunc;
            // Layout measures a run of maxAvgChars wide characters rather than the real text, so
            // any later content up to that length fits; for example 7.5 rounds up to 8 'X's.
            ContentForLayout = new string('X', (int)Math.Ceiling(maxAvgChars)); // allocating space for worst case
        }

        #region Overrides of TextElementBase
        /// <inheritdoc/>
        protected override string ContentForLayout { get; }

        /// <inheritdoc/>
        public override void Accept(ILayoutElementVisitor visitor) => visitor.Visit(this);
        #endregion

        #region Implementation of IDynamicTextElement
        /// <inheritdoc/>
        public string GetContent(LadderDataModel dataModel) => _getContentFunc(dataModel, Path) ?? string.Empty;
        #endregion

        #region Overrides of TextElementBase
        /// <inheritdoc/>
        protected override void SetLines(string[] lines)
        {
            // nothing to do
        }
        #endregion
    }
}
