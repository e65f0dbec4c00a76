/*
 * Compares outputs by pin and then out-variable, in four shared variants that differ in whitespace
 * and comment handling.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class OutputEqualityComparer : EqualityComparerBase<Output>
    {
        public static readonly OutputEqualityComparer Instance = new OutputEqualityComparer();

        public static readonly OutputEqualityComparer IgnoreWhitespaces = new OutputEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly OutputEqualityComparer IgnoreComments = new OutputEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly OutputEqualityComparer IgnoreAll = new OutputEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private OutputEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        private OutputEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        /// <summary>
        /// Pin comes first, so reordering the yields changes the hash but not equality. OutVariable
        /// is compared through the comparer registered for its runtime type, with this instance's
        /// whitespace and comment flags passed along.
        /// </summary>
        protected override IEnumerable<object> GetMemberValues(Output obj)
        {
            yield return obj.Pin;
            yield return obj.OutVariable;
        }

        #endregion
    }
}
