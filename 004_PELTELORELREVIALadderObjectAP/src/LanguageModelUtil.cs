using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObjectAP
{
    /// <summary>
    /// Reads the IDE compiler's symbols for the AP layer.
    /// </summary>
    public static class LanguageModelUtil
    {
        public static string GetVariableType(IVariable variable)
        {
            return variable.Type;
        }

        /// <summary>
        /// Finds the signature of a POU of the locus' project by its name. The compiler keeps no value
        /// status of its signatures, so matchValueStatus does not narrow the search.
        /// </summary>
        public static ISignature FindSignatureByName(string name, ILocus locus, bool matchValueStatus)
        {
            return locus == null ? null : APEnvironment.LanguageModelMgr.FindSignature(locus.ProjectHandle, name);
        }
    }
}
