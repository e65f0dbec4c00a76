/*
 * Compares return elements by their negation value alone, using one shared instance that ignores
 * network IDs and has no whitespace or comment variants.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class ReturnEqualityComparer : EqualityComparerBase<Return>
    {
        public static readonly ReturnEqualityComparer Instance = new ReturnEqualityComparer();

        private ReturnEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        #region Method Declarations

        protected override IEnumerable<object> GetMemberValues(Return obj)
        {
            yield return obj.Negation;
        }

        #endregion
    }
}
