using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// Helpers the editor's commands and painters share.
    /// </summary>
    internal static class Common
    {
        /// <summary>
        /// The LD editor the IDE shows in front, or null when the front view is no LD editor.
        /// </summary>
        internal static LadderEditor LadderEditorInFront => APEnvironment.Engine.Frame.EditorViewInFront?.Editor as LadderEditor;

        /// <summary>
        /// The block of a pin path, or the block a path names itself. excluded tells that the path
        /// names no pin of the block (the block itself or its instance), so no pin index belongs to it.
        /// </summary>
        internal static Block GetBlockAtPath(ILadderPath path, IIdentificationModel identificationModel, out bool excluded)
        {
            excluded = true;
            var pathWithoutPart = path?.WithoutPart();
            var obj = pathWithoutPart == null ? null : identificationModel.GetObject(pathWithoutPart);
            if (obj is Block block)
                return block;
            var parent = pathWithoutPart?.GetParent();
            block = parent == null ? null : identificationModel.GetObject(parent) as Block;
            excluded = block == null || !(obj is Input || obj is Output);
            return block;
        }

        /// <summary>
        /// Tells whether a text element is the name of an EN or ENO pin; enEno then holds that name.
        /// </summary>
        internal static bool IsEnEnoTextPin(string[] lines, ILadderPath path, out string enEno)
        {
            enEno = lines?.Length == 1 ? lines[0].Trim().ToUpperInvariant() : null;
            var isPinName = path != null && (path.Part == LadderPathPart.BlockInputPinName || path.Part == LadderPathPart.BlockOutputPinName);
            return isPinName && (enEno == "EN" || enEno == "ENO");
        }
    }
}
