/*
 * Compares output variables solely by their operand. There is an exact instance and variants that
 * ignore whitespace, comments, or both, all ignoring network IDs.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class OutVariableEqualityComparer : EqualityComparerBase<OutVariable>
    {
        public static readonly OutVariableEqualityComparer Instance = new OutVariableEqualityComparer();

        public static readonly OutVariableEqualityComparer IgnoreWhitespaces = new OutVariableEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly OutVariableEqualityComparer IgnoreComments = new OutVariableEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly OutVariableEqualityComparer IgnoreAll = new OutVariableEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private OutVariableEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        /// <summary>
        /// Passes the flags to the base, which selects the member-value comparer applied to
        /// Operand.
        /// </summary>
        private OutVariableEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        /// <summary>
        /// With one member, the hash is the type-name seed mixed with count 1 and the operand hash,
        /// or 47 times that running value for a null operand.
        /// </summary>
        protected override IEnumerable<object> GetMemberValues(OutVariable obj)
        {
            yield return obj.Operand;
        }

        #endregion
    }
}
