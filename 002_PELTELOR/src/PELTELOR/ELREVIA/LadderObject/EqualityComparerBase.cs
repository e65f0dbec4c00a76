/*
 * Gives any type whose identity is the ordered list returned by GetMemberValues an Equals and
 * GetHashCode. Member values are compared and hashed through a shared MemberValueEqualityComparer,
 * which picks a comparer by each value's runtime type and by the network-ID, whitespace and
 * comment flags fixed at construction. Subclasses list their members and read the protected flags
 * to trim or drop text.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using PELTELOR.ELREVIA.LadderObject.Util;

    public abstract class EqualityComparerBase<T> : IEqualityComparer<T>, IEqualityComparer
    {
        private readonly MemberValueEqualityComparer _memberValueEqualityComparer;
        
        /// <summary>
        /// Read by subclasses inside GetMemberValues; both stay false when the one-argument
        /// constructor is used.
        /// </summary>
        protected bool _bIgnoreWhitespaces ;
        protected bool _bIgnoreComments ;

        #region Abstract Member Declarations

        protected abstract IEnumerable<object> GetMemberValues(T obj);
        
        #endregion


        protected EqualityComparerBase(bool considerNetworkIds)
        {
            _memberValueEqualityComparer = considerNetworkIds ? MemberValueEqualityComparer.ConsiderNetworkIds : MemberValueEqualityComparer.IgnoreNetworkIds;
        }

        /// <summary>
        /// Runs the one-argument constructor first and replaces its choice only if a flag is set.
        /// For example, (false, false, false) keeps IgnoreNetworkIds, while any ignore flag selects
        /// a comparer that never considers network IDs.
        /// </summary>
        protected EqualityComparerBase(bool considerNetworkIds, bool ignoreWhitespaces, bool ignoreComments ) : this(considerNetworkIds)
        {
            _bIgnoreWhitespaces = ignoreWhitespaces;
            _bIgnoreComments = ignoreComments;

            if(ignoreWhitespaces&&ignoreComments)
                _memberValueEqualityComparer = MemberValueEqualityComparer.IgnoreAll;
            else if(ignoreWhitespaces)
                _memberValueEqualityComparer = MemberValueEqualityComparer.IgnoreWhitespaces;
            else if(ignoreComments)
                _memberValueEqualityComparer = MemberValueEqualityComparer.IgnoreComments;
        }

        #region IEqualityComparer<T> Members

        public bool Equals(T x, T y)
        {
            bool bRet;

            if (x == null)
            {
                bRet = (y == null);
            }
            else if (y == null)
            {
                bRet = false;
            }
            else
            {
                IEnumerable<object> members1 = GetMemberValues(x);
                IEnumerable<object> members2 = GetMemberValues(y);
                // SequenceEqual also returns false when the two member sequences differ in length.
                bRet = members1.SequenceEqual(members2, _memberValueEqualityComparer);
            }

            return bRet;
        }

        #endregion

        #region IEqualityComparer Members

        public new bool Equals(object x, object y)
        {
            // Both arguments must be T, so two nulls or mixed types give false here, although the
            // typed overload treats two nulls as equal.
            if (x is T t1 && y is T t2)
            {
                return Equals(t1, t2);
            }

            return false;
        }

        #endregion

        #region IEqualityComparer<T> Members

        public int GetHashCode(T obj)
        {
            ExceptionUtil.VerifyNotNull(obj, nameof(obj));

            // Starts from the type name's stable hash s, mixes in the member count with 13, then
            // each member with 17, or multiplies by 47 for a null member. One null member gives
            // 47*(13*s+1).
            int hashCode = StableStringEqualityComparer.Instance.GetHashCode(typeof(T).Name);
            object[] members = GetMemberValues(obj).ToArray();
            hashCode = (13 * hashCode) + members.Length;

            foreach (object memberValue in members)
            {
                if (memberValue != null)
                {
                    hashCode = (17 * hashCode) + _memberValueEqualityComparer.GetHashCode(memberValue);
                }
                else
                {
                    hashCode = 47 * hashCode;
                }
                
            }
            return hashCode;
        }

        #endregion

        #region IEqualityComparer Members

        public int GetHashCode(object obj)
        {
            // An argument that is not a T makes the cast throw.
            return GetHashCode((T)obj);
        }

        #endregion

    }
}
