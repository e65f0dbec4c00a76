/*
 * Compares open parallel elements by their branches only, matching the closed form, in four shared
 * variants that differ in whitespace and comment handling.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class ParallelOpenEqualityComparer : EqualityComparerBase<ParallelOpen>
    {
        public static readonly ParallelOpenEqualityComparer Instance = new ParallelOpenEqualityComparer();

        public static readonly ParallelOpenEqualityComparer IgnoreWhitespaces = new ParallelOpenEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly ParallelOpenEqualityComparer IgnoreComments = new ParallelOpenEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly ParallelOpenEqualityComparer IgnoreAll = new ParallelOpenEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private ParallelOpenEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        private ParallelOpenEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        protected override IEnumerable<object> GetMemberValues(ParallelOpen obj)
        {
            // The branch collection is compared as one value by the comparer registered for its
            // runtime type. A null Branches equals only another null and multiplies the running
            // hash by 47.
            yield return obj.Branches;
        }

        #endregion
    }
}
