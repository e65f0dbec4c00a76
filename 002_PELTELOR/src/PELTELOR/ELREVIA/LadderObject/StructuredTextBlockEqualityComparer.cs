/*
 * Compares structured-text blocks by code, input and output, in that order, with an exact instance
 * and variants that ignore whitespace, comments, or both.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class StructuredTextBlockEqualityComparer : EqualityComparerBase<StructuredTextBlock>
    {
        public static readonly StructuredTextBlockEqualityComparer Instance = new StructuredTextBlockEqualityComparer();

        public static readonly StructuredTextBlockEqualityComparer IgnoreWhitespaces = new StructuredTextBlockEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly StructuredTextBlockEqualityComparer IgnoreComments = new StructuredTextBlockEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly StructuredTextBlockEqualityComparer IgnoreAll = new StructuredTextBlockEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private StructuredTextBlockEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        /// <summary>
        /// The flags go to the base, which chooses the member-value comparer. Nothing is trimmed or
        /// dropped in this class, so the flags act only through the comparers of nested values.
        /// </summary>
        private StructuredTextBlockEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        protected override IEnumerable<object> GetMemberValues(StructuredTextBlock obj)
        {
            // Code is yielded untrimmed even by IgnoreWhitespaces, so any whitespace handling for
            // it depends on the comparer registered for its runtime type.
            yield return obj.Code;
            yield return obj.Input;
            yield return obj.Output;
        }

        #endregion
    }
}
