using System;
using System.Collections.Generic;

namespace PELTELOR.ELREVIA.LadderObject
{
    /// <summary>
    /// Extension methods shared by the services.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Returns the first element; a list is read by index, without an enumerator.
        /// Throws an InvalidOperationException if the sequence is empty.
        /// </summary>
        public static T QuickFirst<T>(this IEnumerable<T> source)
        {
            if (source is IList<T> list)
            {
                if (list.Count == 0)
                {
                    throw new InvalidOperationException("The sequence is empty.");
                }
                return list[0];
            }
            using (var e = source.GetEnumerator())
            {
                if (!e.MoveNext())
                {
                    throw new InvalidOperationException("The sequence is empty.");
                }
                return e.Current;
            }
        }

        /// <summary>
        /// Returns the last element; a list is read by index, without an enumerator.
        /// Throws an InvalidOperationException if the sequence is empty.
        /// </summary>
        public static T QuickLast<T>(this IEnumerable<T> source)
        {
            if (source is IList<T> list)
            {
                if (list.Count == 0)
                {
                    throw new InvalidOperationException("The sequence is empty.");
                }
                return list[list.Count - 1];
            }
            using (var e = source.GetEnumerator())
            {
                if (!e.MoveNext())
                {
                    throw new InvalidOperationException("The sequence is empty.");
                }
                var last = e.Current;
                while (e.MoveNext())
                {
                    last = e.Current;
                }
                return last;
            }
        }

        /// <summary>
        /// Returns the first element that matches the predicate, or null if none does.
        /// </summary>
        public static T? FirstOrNull<T>(this IEnumerable<T> source, Func<T, bool> predicate) where T : struct
        {
            foreach (var element in source)
            {
                if (predicate(element))
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a hash code of the string that is the same in every process and on every runtime.
        /// </summary>
        public static int GetStableHashCode(this string text)
        {
            unchecked
            {
                int hash = 23;
                foreach (var c in text)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }
    }
}
