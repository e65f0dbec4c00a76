using PELTELOR.ELREVIA.LadderObject.Compare;
using PELTELOR.ELREVIA.LadderObject.Diff;
using PELTELOR.ELREVIA.LadderObject.Modification;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObjectAP
{
    /// <summary>
    /// The services the AP layer uses: the IDE's language model manager and the LD services of the
    /// library.
    /// </summary>
    internal static class APEnvironment
    {
        public static LanguageModelManager LanguageModelMgr => LanguageModelManager.Instance;

        public static IModificationService3 Modification { get; } = new ModificationService();

        public static IDataModelComparer CreateDataModelComparer()
        {
            return new DataModelComparer();
        }
    }
}
