using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Util
{
    /// <summary>
    /// Utility class for checking exception.
    /// </summary>
    public static class ExceptionUtil
    {
        /// <summary>
        /// Check a parameter is not null.
        /// Throws an ArgumentNullException if object is null.
        /// </summary>
        /// <param name="obj">the object to check.</param>
        /// <param name="paramName">the parameter name, should not be null.</param>
        public static void VerifyNotNull(this object obj, string paramName)
        {
            // The ArgumentNullException carries paramName, so callers pass nameof of their
            // argument.
            if (obj == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// Check a parameter is not null.
        /// Throws an ArgumentException if object is null.
        /// </summary>
        /// <param name="collection">
        /// the IEnumerable collection to check. This parameter can be null.
        /// In this case, an ArgumentNullException is thrown.
        /// </param>
        /// <param name="paramName">the parameter name, should not be null.</param>
        public static void VerifyNotNull(IEnumerable<object> collection, string paramName)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(paramName);
            }

            // The collection is enumerated here, so a lazy sequence is evaluated once per check.
            if (collection.Any(element => element == null))
            {
                throw new ArgumentException("One element in " + paramName + " is null.");
            }
        }

        /// <summary>
        /// Check a collection is not empty.
        /// Throws an ArgumentException if the collection is empty.
        /// </summary>
        /// <param name="collection">
        /// the IEnumerable collection to check. This parameter can be null.
        /// In this case, an ArgumentNullException is thrown.
        /// </param>
        /// <param name="paramName">the parameter name, should not be null.</param>
        public static void VerifyNotNullOrEmpty(IEnumerable<object> collection, string paramName)
        {
            // Null and null-element checks run first, so an empty collection is only reported once
            // those pass.
            VerifyNotNull(collection, paramName);

            // This enumerates the collection a second time after VerifyNotNull.
            if (!collection.Any())
            {
                throw new ArgumentException("Array " + paramName + " is empty.");
            }
        }
    }
}
