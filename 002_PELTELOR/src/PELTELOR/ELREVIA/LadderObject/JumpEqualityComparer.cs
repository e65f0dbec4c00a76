/*
 * Compares jumps by negation and target through one shared instance that ignores network IDs and
 * sets no whitespace or comment flags.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class JumpEqualityComparer : EqualityComparerBase<Jump>
    {
        public static readonly JumpEqualityComparer Instance = new JumpEqualityComparer();

        private JumpEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        #region Method Declarations

        protected override IEnumerable<object> GetMemberValues(Jump obj)
        {
            yield return obj.Negation;
            yield return obj.Target;
        }

        #endregion
    }
}
