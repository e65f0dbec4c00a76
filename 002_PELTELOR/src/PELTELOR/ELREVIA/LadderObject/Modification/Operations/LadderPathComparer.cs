using System;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;


namespace PELTELOR.ELREVIA.LadderObject.Modification.Operations
{

    /// <summary>
    /// Provides a method to compare two ladder paths.
    /// </summary>
    internal sealed class LadderPathComparer : IComparer<ILadderPath>
    {
        /// <summary>
        /// Do not call constructor, use the static member "Instance".
        /// </summary>
        private LadderPathComparer()
        {
        }


        /// <summary>
        /// Compares two paths and returns an integer indicating whether the first is less than, equal to, or greater than the second.
        /// </summary>
        /// <param name="x">One ladder path.</param>
        /// <param name="y">Another ladder path.</param>
        /// <returns>
        /// A negative integer if <paramref name="x"/> is less than <paramref name="y"/>, 
        /// a positive integer if <paramref name="x"/> is greater than <paramref name="y"/>, 
        /// or 0 if both have the same sort priority.
        /// </returns>
        public int Compare(ILadderPath x, ILadderPath y)
        {
            // Both arguments are checked for null before use, so the comparer never orders null
            // paths.
            ExceptionUtil.VerifyNotNull(x, "x");
            ExceptionUtil.VerifyNotNull(y, "y");
            // compare network
            int res = x.NetworkId.CompareTo(y.NetworkId);
            // The network id outranks everything else: any path in a lower network sorts first.
            if (res != 0)
                return res;
            // compare element ids
            for (int i = 0; i < Math.Min(x.ElementPath.Length, y.ElementPath.Length); i++)
            {
                // Paths are ordered element by element, so the first differing id decides,
                // regardless of the remaining length.
                res = x.ElementPath[i].CompareTo(y.ElementPath[i]);
                if (res != 0)
                    return res;
            }
            // A path that is a strict prefix of the other sorts first, e.g. [3,7] before [3,7,2];
            // the part is only compared when both paths have equal length.
            if (x.ElementPath.Length > y.ElementPath.Length)
                return 1;
            if (x.ElementPath.Length < y.ElementPath.Length)
                return -1;
            return x.Part.CompareTo(y.Part);
        }


        /// <summary>
        /// The single instance of this class.
        /// </summary>
        public static readonly LadderPathComparer Instance = new LadderPathComparer();

    }

}
