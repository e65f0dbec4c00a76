/*
 * Adds to the second symbol information service one call that yields an auto name from a default
 * name and item paths.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	[ReleasedInterface]
	public interface ISymbolInformationService3 : ISymbolInformationService2 {
		string GetAutoname(string defaultName, ILadderPath[] itemPaths, IIdentificationModel identModel, ILocus locus);
	}
}
