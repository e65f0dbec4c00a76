/*
 * Compares inputs by their pin and then their sequence, with the same four shared variants as the
 * other element comparers.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class InputEqualityComparer : EqualityComparerBase<Input>
    {
        public static readonly InputEqualityComparer Instance = new InputEqualityComparer();

        public static readonly InputEqualityComparer IgnoreWhitespaces = new InputEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly InputEqualityComparer IgnoreComments = new InputEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly InputEqualityComparer IgnoreAll = new InputEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private InputEqualityComparer() : base(considerNetworkIds: false)
        {
        }
        private InputEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        /// <summary>
        /// Both values go through the member-value comparer, so the whitespace and comment flags
        /// reach the nested Sequence. Swapping the two yields changes the GetHashCode results.
        /// </summary>
        protected override IEnumerable<object> GetMemberValues(Input obj)
        {
            yield return obj.Pin;
            yield return obj.Sequence;
        }

        #endregion
    }
}
