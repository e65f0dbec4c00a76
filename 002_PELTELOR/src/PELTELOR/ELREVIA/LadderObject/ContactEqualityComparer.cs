/*
 * Contact equality follows the same pattern as coil equality: only the operand is compared, in one
 * of four shared variants that differ in whether whitespace and comments in nested operands are
 * ignored.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class ContactEqualityComparer : EqualityComparerBase<Contact>
    {
        public static readonly ContactEqualityComparer Instance = new ContactEqualityComparer();

        public static readonly ContactEqualityComparer IgnoreWhitespaces = new ContactEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly ContactEqualityComparer IgnoreComments = new ContactEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly ContactEqualityComparer IgnoreAll = new ContactEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private ContactEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        private ContactEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        /// <summary>
        /// No other Contact property affects Equals or GetHashCode; to make one count, yield it
        /// here in a fixed position.
        /// </summary>
        protected override IEnumerable<object> GetMemberValues(Contact obj)
        {
            yield return obj.Operand;
        }

        #endregion
    }
}
