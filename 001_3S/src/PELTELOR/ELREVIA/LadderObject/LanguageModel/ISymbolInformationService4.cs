/*
 * Adds two tooltip builders to the third symbol information service: one from a symbol text, one
 * from a ladder path with the identification model.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
    [ReleasedInterface]
    public interface ISymbolInformationService4 : ISymbolInformationService3
    {
        string BuildSymbolInfoTooltip(string symbol, ILocus locus);

        string BuildToolTipForParameter(ILadderPath path, IIdentificationModel identModel, ILocus locus);
    }
}
