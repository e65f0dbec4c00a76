using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderObject.Analysis
{
	/// <summary>Service interface for detection of normalization issues.</summary>
	[ReleasedInterface]
	public interface INormalizationDetectionService
	{
		/// <summary>Detects paths that need normalization.</summary>
		/// <param name="dataModel">The ladder data model.</param>
		/// <param name="identificationModel">The identification model.</param>
		/// <returns>An array of ladder paths.</returns>
		ILadderPath[] DuePaths(LadderDataModel dataModel, IIdentificationModel identificationModel);

		/// <summary>Detects paths that need normalization.</summary>
		/// <param name="network">The ladder network.</param>
		/// <param name="identificationModel">The identification model.</param>
		/// <returns>An array of ladder paths.</returns>
		ILadderPath[] DuePaths(Network network, IIdentificationModel identificationModel);

		/// <summary>Detects paths that need normalization.</summary>
		/// <param name="sequence">The ladder sequence.</param>
		/// <param name="identificationModel">The identification model.</param>
		/// <returns>An array of ladder paths.</returns>
		ILadderPath[] DuePaths(Sequence sequence, IIdentificationModel identificationModel);
	}
}
