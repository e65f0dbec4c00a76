using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObjectAP.LanguageModel
{
    /// <summary>
    /// Hands the LD services a builder of the IDE compiler.
    /// </summary>
    public sealed class LanguageModelBuilderFactory : ILanguageModelBuilderFactory
    {
        public ILanguageModelBuilder6 CreateLanguageModelBuilder()
        {
            return APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder();
        }
    }
}
