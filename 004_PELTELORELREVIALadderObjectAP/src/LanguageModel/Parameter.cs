using PELTELOR.ELREVIA.LadderObject.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObjectAP.LanguageModel
{
    /// <summary>
    /// A parameter of a block: the name and the type of a declared variable.
    /// </summary>
    public sealed class Parameter : IParameter
    {
        public string Name { get; set; }

        public string Type { get; set; }
    }
}
