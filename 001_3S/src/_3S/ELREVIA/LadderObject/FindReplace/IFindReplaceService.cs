using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderObject.FindReplace
{
	/// <summary>Service interface for the find and replace service.</summary>
	[ReleasedInterface]
	public interface IFindReplaceService
	{
		/// <summary>Returns an array of searchable texts contained within a data model.</summary>
		/// <param name="dataModel">The data model to search.</param>
		/// <param name="identificationModel">The identification model to search.</param>
		/// <returns>An array of searchable text blocks.</returns>
		SearchableTextBlock[] CollectSearchableTextBlocks(LadderDataModel dataModel, IIdentificationModel identificationModel);

		/// <summary> Returns an array of searchable texts contained within a text selection.</summary>
		/// <param name="position">Large ladder position of the search cursor.</param>
		/// <param name="identificationModel">The identification model to search.</param>
		/// <returns>An array of searchable text blocks.</returns>
		SearchableTextBlock[] CollectSearchableTextBlocks(long position, IIdentificationModel identificationModel);

		/// <summary>Replaces a part of the data model with a replacement text.</summary>
		/// <param name="position">The large ladder position of the replacement location.</param>
		/// <param name="length">The length of the replaced text.</param>
		/// <param name="replacement">The replacement text.</param>
		/// <param name="locus">The optional locus of the replacement location.</param>
		/// <param name="identificationModel">The identification model.</param>
		/// <param name="dataModel">The data model to search.</param>
		/// <returns>A revised copy of the data model. Unaffected parts are reference-identical with the original data model.</returns>
		LadderDataModel Replace(long position, int length, string replacement, ILocus locus, IIdentificationModel identificationModel, LadderDataModel dataModel);
	}
}
