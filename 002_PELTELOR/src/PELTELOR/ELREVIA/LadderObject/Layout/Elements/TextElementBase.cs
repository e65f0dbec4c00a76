using System;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// A base class for text-containing elements.
    /// </summary>
    public abstract class TextElementBase : LayoutElementBase
    {
        private readonly float? _maxAvgCharsPerLine;
        private readonly float? _maxLineCount;
        private readonly CanBreakLineAtPositionDelegate _canBreakLineAtPosition;
        private readonly AxisAlignment _axisAlignment;

        /// <summary>
        /// Creates an instance of the <see cref="TextElementBase"/> class.
        /// </summary>
        /// <param name="maxAvgCharsPerLine">The maximum number of characters that a line of text can contain, given
        /// proportional font metrics.</param>
        /// <param name="maxLineCount">The maximum number of lines that this text can use.</param>
        /// <param name="canBreakLineAtPosition">The delegate for specifying if a line may be broken at a certain position.</param>
        /// <param name="axisAlignment">The vertical alignment of the text element. Does not have an effect if the element
        /// contains only one line of text.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        protected TextElementBase(float? maxAvgCharsPerLine, float? maxLineCount,
            CanBreakLineAtPositionDelegate canBreakLineAtPosition, AxisAlignment axisAlignment,
            SizeSyncInfo sizeSyncInfo, Identification.ILadderPath path)
            : base(sizeSyncInfo, path)
        {
            _maxAvgCharsPerLine = maxAvgCharsPerLine;
            _maxLineCount = maxLineCount;
            _canBreakLineAtPosition = canBreakLineAtPosition;
            _axisAlignment = axisAlignment;
        }

        /// <summary>
        /// Gets the content of text to measure for initial layouting.
        /// </summary>
        protected abstract string ContentForLayout { get; }

        /// <summary>
        /// Sets the content lines, which are determined during layouting, in the text element.
        /// </summary>
        /// <param name="lines">The content lines.</param>
        protected abstract void SetLines(string[] lines);

        #region Overrides of LayoutElementBase

        /// <inheritdoc/>
        public override void SetSizeAndAxes(ITextMeasurementService tms, bool initialCall)
        {
            if (initialCall)
            {
                // Null limits stay null after the multiplication, so a text element without a
                // line-count or width limit passes null to FitText.
                tms.FitText(ContentForLayout, _maxAvgCharsPerLine * tms.AverageCharWidth, _maxLineCount * tms.LineHeight,
                    _canBreakLineAtPosition, out var lines, out var width, out var height);
                SetLines(lines);

                // ensure that at least three line breaks are possible because the text cannot be rendered otherwise
                if (width > 0)
                    width = Math.Max(width, 3 * tms.AverageCharWidth);

                // GrowSize never shrinks, so a width already raised by a size sync or a parent is
                // kept.
                GrowSize(width, height);
            }
            else
            {
                // Later calls refit the text into the size already granted, which may be larger
                // than measured, so the line breaks can change; the measured size is discarded
                // because the size must not change here.
                tms.FitText(ContentForLayout, Width, Height, _canBreakLineAtPosition, out var lines, out var ignored1, out var ignored2);
                SetLines(lines);
            }

            float axisPosition;
            // Top and Bottom put the axis on the middle of the first or last line; with a line
            // height of 10 and a height of 30, Top gives 5 and Bottom gives 25. Any other value
            // centres the axis.
            switch (_axisAlignment)
            {
                case AxisAlignment.Top:
                    axisPosition = tms.LineHeight / 2f;
                    break;

                case AxisAlignment.Bottom:
                    axisPosition = Height - tms.LineHeight / 2f;
                    break;

                default:
                    axisPosition = Height / 2f;
                    break;
            }

            // A text element has one axis, so the left and right axes are always equal.
            SetAxes(axisPosition, axisPosition);
        }
        #endregion
    }
}
