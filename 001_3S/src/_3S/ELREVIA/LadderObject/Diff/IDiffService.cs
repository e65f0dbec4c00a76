using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Diff
{
	/// <summary>Interface for the DiffService.</summary>
	[ReleasedInterface]
	public interface IDiffService
	{
		/// <summary>Gets a list of deltas between two data models with default comparing options.</summary>
		/// <param name="left">The left/original data mode..</param>
		/// <param name="right">The right/new data model.</param>
		/// <returns>An array of different items.</returns>
		IDiffItem[] GetDifferences(LadderDataModel left, LadderDataModel right);

		/// <summary>Gets a list of deltas between two data models.</summary>
		/// <param name="left">The left/original data mode..</param>
		/// <param name="right">The right/new data model.</param>
		/// <param name="ignoreWhitespaces">A value indicating whether or not to ignore whitespaces.</param>
		/// <param name="ignoreComments">A value indicating whether or not to ignore comments.</param>
		/// <returns>An array of different items.</returns>
		IDiffItem[] GetDifferences(LadderDataModel left, LadderDataModel right, bool ignoreWhitespaces, bool ignoreComments);

		/// <summary>Gets a list of deltas between two data models.</summary>
		/// <param name="left">The left/original data mode..</param>
		/// <param name="right">The right/new data model.</param>
		/// <param name="ignoreIds">A value indicating whether or not to ignore element ids.</param>
		/// <returns>An array of different items.</returns>
		IDiffItem[] GetDifferences(LadderDataModel left, LadderDataModel right, bool ignoreIds);
	}
}
