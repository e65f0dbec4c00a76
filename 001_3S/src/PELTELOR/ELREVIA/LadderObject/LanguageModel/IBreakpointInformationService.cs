/*
 * Tells whether a position id within a locus is a breakpoint position for the online application
 * locus.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	[ReleasedInterface]
	public interface IBreakpointInformationService {
		bool IsBreakpointPosition(ILocus onlineAppLocus, ILocus locus, long positionId);
	}
}
