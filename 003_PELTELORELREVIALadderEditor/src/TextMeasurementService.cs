/*
 * Measures text with one GDI+ Graphics and font; every width goes through Measure with a
 * typographic format that counts trailing spaces. The constructor fixes the line height and
 * average character width. FitText splits the text at its own line breaks and breaks each overlong
 * line greedily at the last allowed point that still fits, found by LastBreak. It then drops the
 * lines beyond the height.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Layout;

namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// Measures texts with the editor's font for the layout: the line height, the average character
    /// width, and texts broken into lines that fit a width and a height.
    /// </summary>
    public sealed class TextMeasurementService : ITextMeasurementService
    {
        /// <summary>
        /// The average width is this sample's width divided by its 62 characters.
        /// </summary>
        private const string SampleText = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private static readonly StringFormat s_format = CreateFormat();
        private readonly Graphics _graphics;
        private readonly Font _font;

        public TextMeasurementService(Graphics g, Font font)
        {
            _graphics = g;
            _font = font;
            LineHeight = font.GetHeight(g);
            AverageCharWidth = Measure(SampleText) / SampleText.Length;
        }

        public float LineHeight { get; }

        public float AverageCharWidth { get; }

        /// <summary>
        /// Keeps the text's own line breaks, breaks longer lines where canBreakLineAtPosition allows
        /// (at spaces when it is null) and drops the lines beyond maxHeight.
        /// </summary>
        public void FitText(string text, float? maxWidth, float? maxHeight, CanBreakLineAtPositionDelegate canBreakLineAtPosition,
            out string[] lines, out float width, out float height)
        {
            // By default a break is allowed before index i when the character before it is a
            // space. For example, "ab cd" can break at i = 3 into "ab" and "cd".
            var canBreak = canBreakLineAtPosition ?? ((s, i) => i > 0 && s[i - 1] == ' ');
            var result = new List<string>();
            foreach (var line in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                var rest = line;
                // The loop ends at a single character, at a line that fits, or when no break is
                // found.
                while (maxWidth.HasValue && rest.Length > 1 && Measure(rest) > maxWidth.Value)
                {
                    var breakAt = LastBreak(rest, maxWidth.Value, canBreak);
                    // When no break point fits, the overlong line is kept whole.
                    if (breakAt <= 0)
                        break;
                    // TrimEnd drops the space that is left at the break.
                    result.Add(rest.Substring(0, breakAt).TrimEnd());
                    rest = rest.Substring(breakAt);
                }
                result.Add(rest);
            }
            if (maxHeight.HasValue)
            {
                // The 0.001 absorbs float error, so a height of exactly three lines that divides
                // to 2.9999 still keeps 3. At least one line is always kept.
                var maxLines = Math.Max(1, (int)Math.Floor(maxHeight.Value / LineHeight + 0.001f));
                if (result.Count > maxLines)
                    result.RemoveRange(maxLines, result.Count - maxLines);
            }
            lines = result.ToArray();
            // Split always returns at least one element, so lines is never empty and Max does not
            // throw.
            width = lines.Max(l => Measure(l));
            height = lines.Length * LineHeight;
        }

        private int LastBreak(string text, float maxWidth, CanBreakLineAtPositionDelegate canBreak)
        {
            // Scanning from the end makes the longest fitting prefix win. Since i > 0, the first
            // part is never empty; -1 means no break fits.
            for (var i = text.Length - 1; i > 0; i--)
            {
                if (canBreak(text, i) && Measure(text.Substring(0, i).TrimEnd()) <= maxWidth)
                    return i;
            }
            return -1;
        }

        private float Measure(string text)
        {
            return text.Length == 0 ? 0 : _graphics.MeasureString(text, _font, PointF.Empty, s_format).Width;
        }

        private static StringFormat CreateFormat()
        {
            var format = (StringFormat)StringFormat.GenericTypographic.Clone();
            // Without this flag, the trailing spaces of a line would add no width.
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }
    }
}
