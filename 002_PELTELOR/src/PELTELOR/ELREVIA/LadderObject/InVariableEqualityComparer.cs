/*
 * Compares input variables by their operand only, through an exact instance plus whitespace-,
 * comment- and fully-ignoring variants that all disregard network IDs.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class InVariableEqualityComparer : EqualityComparerBase<InVariable>
    {
        public static readonly InVariableEqualityComparer Instance = new InVariableEqualityComparer();

        public static readonly InVariableEqualityComparer IgnoreWhitespaces = new InVariableEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly InVariableEqualityComparer IgnoreComments = new InVariableEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly InVariableEqualityComparer IgnoreAll = new InVariableEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private InVariableEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        /// <summary>
        /// The flags reach the base class, which picks the matching member-value comparer used for
        /// Operand.
        /// </summary>
        private InVariableEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        /// <summary>
        /// Operand is the only member, so its comparer decides equality and the hash beyond the
        /// fixed type-name seed.
        /// </summary>
        protected override IEnumerable<object> GetMemberValues(InVariable obj)
        {
            yield return obj.Operand;
        }

        #endregion
    }
}
