/*
 * Compares two arrays element by element, handing each pair of elements and each element hash to
 * the injected comparer, so equality depends on position and length.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System;
    using System.Collections;
    using System.Diagnostics;

    internal sealed class ArrayEqualityComparer : IEqualityComparer
    {
        /// <summary>
        /// Comparer applied to every element pair and every element hash; set once in the
        /// constructor.
        /// </summary>
        private readonly IEqualityComparer _elementComparer;

        public ArrayEqualityComparer(IEqualityComparer elementComparer)
        {
            Debug.Assert(elementComparer != null);

            _elementComparer = elementComparer;
        }

        #region IEqualityComparer Members

        /// <summary>
        /// Returns false when y is not an array or the lengths differ, then stops at the first
        /// index whose elements differ, so [1,2] and [2,1] are unequal.
        /// </summary>
        public new bool Equals(object x, object y)
        {
            Array array1 = x as Array;
            Debug.Assert(array1 != null);

            Array array2 = y as Array;
            if (array2 == null)
            {
                return false;
            }

            if (array1.Length != array2.Length)
            {
                return false;
            }

            for (int i = 0; i < array1.Length; i++)
            {
                object element1 = array1.GetValue(i);
                object element2 = array2.GetValue(i);
                if (!_elementComparer.Equals(element1, element2))
                {
                    return false;
                }
            }
            return true;
        }

        public int GetHashCode(object obj)
        {
            Array array = obj as Array;
            Debug.Assert(array != null);

            // Seeded with the length, then folded left with 31: two elements hashing to a and b
            // give 31*(31*2+a)+b.
            int hashCode = array.Length;
            for (int i = 0; i < array.Length; i++)
            {
                object element = array.GetValue(i);
                hashCode = (31 * hashCode) + _elementComparer.GetHashCode(element);
            }

            return hashCode;
        }

        #endregion
    }
}
