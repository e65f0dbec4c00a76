using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObjectAP.LanguageModel
{
    /// <summary>
    /// Tells whether the compiled online application has code at a position of an object, where a
    /// breakpoint can be set.
    /// </summary>
    public sealed class BreakpointInformationService : IBreakpointInformationService
    {
        public bool IsBreakpointPosition(ILocus onlineAppLocus, ILocus locus, long positionId)
        {
            return onlineAppLocus != null && locus != null &&
                APEnvironment.LanguageModelMgr.IsBreakpointPosition(onlineAppLocus.ObjectGuid, locus.ObjectGuid, positionId);
        }
    }
}
