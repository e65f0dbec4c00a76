/*
 * Compares whole ladder models by their network collection. Variants either consider or ignore
 * network IDs, or ignore whitespace, comments, or both.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class LadderDataModelEqualityComparer : EqualityComparerBase<LadderDataModel>
    {
        public static readonly LadderDataModelEqualityComparer ConsiderNetworkIds = new LadderDataModelEqualityComparer(considerNetworkIds: true);
        public static readonly LadderDataModelEqualityComparer IgnoreNetworkIds = new LadderDataModelEqualityComparer(considerNetworkIds: false);

        public static readonly LadderDataModelEqualityComparer IgnoreWhitespaces = new LadderDataModelEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly LadderDataModelEqualityComparer IgnoreComments = new LadderDataModelEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly LadderDataModelEqualityComparer IgnoreAll = new LadderDataModelEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);


        /// <summary>
        /// With considerNetworkIds true, the base selects the ID-aware member comparer, so the flag
        /// carries down to how Networks is compared.
        /// </summary>
        private LadderDataModelEqualityComparer(bool considerNetworkIds) : base(considerNetworkIds)
        {
        }

        /// <summary>
        /// These variants always ignore network IDs, because the base receives considerNetworkIds
        /// false and the ignore flags replace the comparer.
        /// </summary>
        private LadderDataModelEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        protected override IEnumerable<object> GetMemberValues(LadderDataModel obj)
        {
            // Networks is yielded as one value, so the comparer registered for its runtime type
            // handles it as a whole.
            yield return obj.Networks;
        }

        #endregion
    }
}
