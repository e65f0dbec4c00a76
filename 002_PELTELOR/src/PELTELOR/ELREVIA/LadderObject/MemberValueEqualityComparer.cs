/*
 * Compares and hashes arbitrary member values by handing each one to a comparer registered for its
 * runtime type, passing on the network-ID, whitespace and comment flags. This is what lets
 * EqualityComparerBase recurse into nested objects and collections.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections;
    using System.Collections.Generic;

    using PELTELOR.ELREVIA.LadderObject.Util;

    internal sealed class MemberValueEqualityComparer : IEqualityComparer<object>, IEqualityComparer
    {
        /// <summary>
        /// Five shared variants: two chosen by the network-ID flag and three by the ignore flags.
        /// The ignore variants never consider network IDs.
        /// </summary>
        public static readonly MemberValueEqualityComparer ConsiderNetworkIds = new MemberValueEqualityComparer(considerNetworkIds: true);
        public static readonly MemberValueEqualityComparer IgnoreNetworkIds = new MemberValueEqualityComparer(considerNetworkIds: false);

        public static readonly MemberValueEqualityComparer IgnoreWhitespaces = new MemberValueEqualityComparer(ignoreWhitespaces: true , ignoreComments : false);
        public static readonly MemberValueEqualityComparer IgnoreComments = new MemberValueEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly MemberValueEqualityComparer IgnoreAll = new MemberValueEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private readonly bool _considerNetworkIds;
        private readonly bool _ignoreWhitespaces;
        private readonly bool _ignoreComments;

        private MemberValueEqualityComparer(bool considerNetworkIds)
        {
            _considerNetworkIds = considerNetworkIds;
        }
        /// <summary>
        /// Chains to the one-argument constructor with considerNetworkIds false before storing the
        /// two ignore flags.
        /// </summary>
        private MemberValueEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : this(considerNetworkIds: false)
        {
            _ignoreWhitespaces = ignoreWhitespaces;
            _ignoreComments = ignoreComments;
        }

        #region IEqualityComparer<T> Members

        /// <summary>
        /// Null handling happens here, so registered comparers only ever see a non-null x.
        /// </summary>
        public new bool Equals(object x, object y)
        {
            if (x == null)
            {
                return y == null;
            }

            if (y == null)
            {
                return false;
            }
            else
            {
                // The lookup uses only x's runtime type, so a y of a different type is handed to
                // x's comparer.
                IEqualityComparer comparer = RegisteredEqualityComparers.Get(x.GetType(), _considerNetworkIds, _ignoreWhitespaces, _ignoreComments);
                return comparer.Equals(x, y);
            }
        }

        /// <summary>
        /// EqualityComparerBase never passes null here; it multiplies by 47 for null members
        /// instead.
        /// </summary>
        public int GetHashCode(object obj)
        {
            ExceptionUtil.VerifyNotNull(obj, nameof(obj));

            IEqualityComparer comparer = RegisteredEqualityComparers.Get(obj.GetType(), _considerNetworkIds, _ignoreWhitespaces, _ignoreComments);
            return comparer.GetHashCode(obj);
        }

        #endregion

    }
}
