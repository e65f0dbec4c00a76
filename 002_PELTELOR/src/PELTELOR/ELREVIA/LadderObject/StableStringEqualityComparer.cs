/*
 * Provides string equality with the default ordinal semantics and a hash from GetStableHashCode
 * instead of String.GetHashCode. EqualityComparerBase uses it to seed hashes from type names.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections;
    using System.Collections.Generic;

    using PELTELOR.ELREVIA.LadderObject.Util;

    // This implementation of GetHashCode is meant to be stable across multiple versions
    //      of the .NET framework, unlike String.GetHashCode.
    internal sealed class StableStringEqualityComparer : IEqualityComparer<string>, IEqualityComparer
    {
        public static readonly StableStringEqualityComparer Instance = new StableStringEqualityComparer();


        private StableStringEqualityComparer()
        {
        }

        #region IEqualityComparer<string> Members

        /// <summary>
        /// Two nulls are equal through the default comparer.
        /// </summary>
        public bool Equals(string x, string y)
        {
            return EqualityComparer<string>.Default.Equals(x, y);
        }

        /// <summary>
        /// Non-string arguments, including two nulls, compare unequal here.
        /// </summary>
        public new bool Equals(object x, object y)
        {
            if (x is string string1 && y is string string2)
            {
                return Equals(string1, string2);
            }

            return false;
        }

        public int GetHashCode(string obj)
        {
            return obj.GetStableHashCode();
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is not a string.
        /// </summary>
        public int GetHashCode(object obj)
        {
            return GetHashCode((string)obj);
        }

        #endregion
    }
}
