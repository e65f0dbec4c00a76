using System.Collections.Generic;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Static utility class to purge null elements from an array.</summary>
	internal static class ArraySanitizer
	{
		/// <summary>Removes all null elements from an array.</summary>
		/// <typeparam name="T">The type of elements contained in the array.</typeparam>
		/// <param name="original">The source array.</param>
		/// <returns>An array containing all non-null elements from the original array, in the same order.</returns>
		public static T[] SanitizeArray<T>(T[] original)
		{
			// A null array is treated as empty, so callers never receive null.
			if (original == null)
				return new T[0];

			// The first pass only checks for nulls so the common case returns the caller's array
			// without allocating a copy.
			bool containsNulls = false;
			foreach (var element in original)
			{
				if (element == null)
				{
					containsNulls = true;
					break;
				}
			}
			// With no nulls the same array instance is returned, so it stays shared with the
			// caller.
			if (!containsNulls)
				return original;

			var buffer = new List<T>();
			foreach (var element in original)
			{
				if (element != null)
					buffer.Add(element);
			}
			return buffer.ToArray();
		}
	}
}
