/*
 * Compares closed parallel elements by their branch collection alone, with an exact instance and
 * variants that ignore whitespace, comments, or both.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class ParallelClosedEqualityComparer : EqualityComparerBase<ParallelClosed>
    {
        public static readonly ParallelClosedEqualityComparer Instance = new ParallelClosedEqualityComparer();

        public static readonly ParallelClosedEqualityComparer IgnoreWhitespaces = new ParallelClosedEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly ParallelClosedEqualityComparer IgnoreComments = new ParallelClosedEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly ParallelClosedEqualityComparer IgnoreAll = new ParallelClosedEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private ParallelClosedEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        /// <summary>
        /// Network IDs are always ignored here; only the two text flags vary.
        /// </summary>
        private ParallelClosedEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        /// <summary>
        /// Branches is a single member value, so the comparer registered for its runtime type
        /// compares and hashes the whole collection, using this instance's flags.
        /// </summary>
        protected override IEnumerable<object> GetMemberValues(ParallelClosed obj)
        {
            yield return obj.Branches;
        }

        #endregion
    }
}
