/*
 * Compares sequences by their element collection only, with an exact instance and variants that
 * ignore whitespace, comments, or both.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class SequenceEqualityComparer : EqualityComparerBase<Sequence>
    {
        public static readonly SequenceEqualityComparer Instance = new SequenceEqualityComparer();

        public static readonly SequenceEqualityComparer IgnoreWhitespaces = new SequenceEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly SequenceEqualityComparer IgnoreComments = new SequenceEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly SequenceEqualityComparer IgnoreAll = new SequenceEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private SequenceEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        private SequenceEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        /// <summary>
        /// Elements is yielded as one value, so the comparer registered for its runtime type judges
        /// the collection's order and content. This instance's flags are passed along to that
        /// comparer.
        /// </summary>
        protected override IEnumerable<object> GetMemberValues(Sequence obj)
        {
            yield return obj.Elements;
        }

        #endregion
    }
}
