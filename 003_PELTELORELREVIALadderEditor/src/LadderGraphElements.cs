using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// The path parts of the texts the inline editor treats in their own way.
    /// </summary>
    internal static class LadderGraphElements
    {
        internal const LadderPathPart STToStLD_StructuredText = LadderPathPart.BlockSTCode;
        internal const LadderPathPart String_FB_Block = LadderPathPart.BlockType;
        internal const LadderPathPart String_FC_Block = LadderPathPart.BlockType;
        internal const LadderPathPart String_FB_Instance = LadderPathPart.OperandExpression;
    }
}
