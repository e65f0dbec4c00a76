using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Diff
{
	/// <summary>Interface for the data model comparer service.</summary>
	[ReleasedInterface]
	public interface IDataModelComparer
	{
		/// <summary>Compares two data model fractions for equality.</summary>
		/// <param name="left">Left/original.</param>
		/// <param name="right">Right/new.</param>
		/// <param name="ignoreWhitespace">Whether or not to ignore whitespace.</param>
		/// <param name="ignoreComments">Whether or not to ignore comments.</param>
		/// <param name="ignoreProperties">Whether or not to ignore (all or network-spefic) properties.</param>
		/// <returns>true if data model parts are equal.</returns>
		bool Equals(object left, object right, bool ignoreWhitespace, bool ignoreComments, bool ignoreProperties);
	}
}
