using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Modification {
	/// <summary>
	/// Interface for the normalization service.
	/// </summary>
	[ReleasedInterface]
	public interface INormalizationService
	{
		/// <summary>
		/// Normalizes a data model (in-place).
		/// </summary>
		/// <param name="dataModel">The data model.</param>
		/// <param name="changedNetworkIndices">The changed networks.</param>
		/// <param name="mappedPaths">The map of replaced ids to new ids.</param>
		/// <returns>The normalized data model.</returns>
		LadderDataModel Normalize(LadderDataModel dataModel, out int[] changedNetworkIndices, out Dictionary<ILadderPath, ILadderPath> mappedPaths);

		/// <summary>
		/// Normalizes a data model (in-place).
		/// </summary>
		/// <param name="dataModel">The data model.</param>
		/// <param name="affectedPath">The path that was affected (networks before will not be changed).</param>
		/// <param name="changedNetworkIndices">The changed networks.</param>
		/// <param name="mappedPaths">The map of replaced ids to new ids.</param>
		/// <returns>The normalized data model.</returns>
		LadderDataModel Normalize(LadderDataModel dataModel, ILadderPath affectedPath, out int[] changedNetworkIndices, out Dictionary<ILadderPath, ILadderPath> mappedPaths);

		/// <summary>
		/// Normalizes a data model (in-place).
		/// </summary>
		/// <param name="dataModel">The data model.</param>
		/// <param name="affectedPaths">The enumerable with paths that was affected (networks before will not be changed).</param>
		/// <param name="changedNetworkIndices">The changed networks.</param>
		/// <param name="mappedPaths">The map of replaced ids to new ids.</param>
		/// <returns>The normalized data model.</returns>
		LadderDataModel Normalize(LadderDataModel dataModel, IEnumerable<ILadderPath> affectedPaths, out int[] changedNetworkIndices, out Dictionary<ILadderPath, ILadderPath> mappedPaths);

		/// <summary>
		/// Normalizes a data model (in-place).
		/// </summary>
		/// <param name="network">The network.</param>
		/// <param name="changed">Returns true, if the network was changed by the normalization.</param>
		/// <param name="mappedPaths">The map of replaced ids to new ids.</param>
		/// <returns>The normalized network.</returns>
		Network Normalize(Network network, out bool changed, out Dictionary<ILadderPath, ILadderPath> mappedPaths);
	}
}
