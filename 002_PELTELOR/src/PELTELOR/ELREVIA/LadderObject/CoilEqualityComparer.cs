/*
 * Treats two coils as equal when their operands are equal, the operand itself being compared
 * through the member-value comparer selected by the whitespace and comment flags.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class CoilEqualityComparer : EqualityComparerBase<Coil>
    {
        public static readonly CoilEqualityComparer Instance = new CoilEqualityComparer();

        public static readonly CoilEqualityComparer IgnoreWhitespaces = new CoilEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly CoilEqualityComparer IgnoreComments = new CoilEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly CoilEqualityComparer IgnoreAll = new CoilEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private CoilEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        private CoilEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        /// <summary>
        /// Only one member is yielded, so Coil equality and hashing rest entirely on Operand; a
        /// null operand equals only another null.
        /// </summary>
        protected override IEnumerable<object> GetMemberValues(Coil obj)
        {
            yield return obj.Operand;
        }

        #endregion
    }
}
