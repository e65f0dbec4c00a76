/*
 * Text element whose content is a fixed string given at construction. The line-broken form arrives
 * later through SetLines and is read back through Lines, and visitors reach the element through
 * Accept.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    public sealed class StaticTextElement : TextElementBase, IStaticTextElement
    {
        private string[] _lines;

        public StaticTextElement(
            string content,
            float? maxAvgCharsPerLine,
            float? maxLineCount,
            CanBreakLineAtPositionDelegate canBreakLineAtPosition,
            AxisAlignment axisAlignment,
            SizeSyncInfo sizeSyncInfo,
            ILadderPath path)
            : base(
                  maxAvgCharsPerLine,
                  maxLineCount,
                  canBreakLineAtPosition,
                  axisAlignment,
                  sizeSyncInfo,
                  path)
        {
            // A null content is stored as an empty string, so Content and ContentForLayout are
            // never null.
            Content = content ?? string.Empty;
        }

        public string Content { get; }

        /// <summary>
        /// _lines stays null until SetLines runs, and the getter passes it through GetOrThrow
        /// rather than returning it directly.
        /// </summary>
        public string[] Lines => GetOrThrow(_lines, nameof(Lines));

        protected override string ContentForLayout => Content;

        public override void Accept(ILayoutElementVisitor visitor)
        {
            // Double dispatch: calls the Visit overload that takes this element type.
            visitor.Visit(this);
        }

        protected override void SetLines(string[] lines)
        {
            _lines = lines;
        }
    }
}
