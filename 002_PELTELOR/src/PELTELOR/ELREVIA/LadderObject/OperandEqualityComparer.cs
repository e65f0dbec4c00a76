/*
 * Compares operands by expression, comment and modifier, with variants that trim the expression
 * and comment text or leave the comment out.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class OperandEqualityComparer : EqualityComparerBase<Operand>
    {
        public static readonly OperandEqualityComparer Instance = new OperandEqualityComparer();

        public static readonly OperandEqualityComparer IgnoreWhitespaces = new OperandEqualityComparer(ignoreWhitespaces:true, ignoreComments:false);
        public static readonly OperandEqualityComparer IgnoreComments = new OperandEqualityComparer(ignoreWhitespaces:false, ignoreComments:true);
        public static readonly OperandEqualityComparer IgnoreAll = new OperandEqualityComparer(ignoreWhitespaces:true, ignoreComments:true);

        private OperandEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        private OperandEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        protected override IEnumerable<object> GetMemberValues(Operand obj)
        {
            // With whitespace ignored, "a " and " a" both become "a", but inner spaces still
            // count.
            yield return _bIgnoreWhitespaces ? obj.Expression.Trim() : obj.Expression;
            // The comment is omitted, not blanked, so under IgnoreComments two operands differing
            // only in comment are equal and hash alike.
            if(!_bIgnoreComments)
                yield return _bIgnoreWhitespaces ? obj.Comment.Trim() : obj.Comment;
            // Modifier is compared through the member-value comparer and is not trimmed.
            yield return obj.Modifier;
        }

        #endregion
    }
}
