/*
 * Serves as a stateless front for ladder edits, passing each editing request (inserting elements
 * or networks, changing texts, running commands, deleting, replacing block texts, adding or
 * removing block pins) to a static method of a matching operation class. Each method passes the
 * editor state through unchanged and returns that operation's ModificationPromise as is. The class
 * keeps no fields, so its methods can be called in any order.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.Modification.Operations;

namespace PELTELOR.ELREVIA.LadderObject.Modification
{
    /// <inheritdoc />
    [TypeGuid("{8BA1466A-5FDD-46BC-B087-2ABB5478237E}")]
    public sealed class ModificationService : IModificationService3
    {
        /// <inheritdoc />
        public ModificationPromise Insert(ILadderElement[] newElements, EditorState editorState)
        {
            // The two Insert overloads share InsertOperation, and the compiler picks the overload
            // by argument type: element arrays here, whole networks below.
            return InsertOperation.Insert(newElements, editorState);
        }

        /// <inheritdoc />
        public ModificationPromise Insert(Network[] newNetworks, EditorState editorState)
        {
            return InsertOperation.Insert(newNetworks, editorState);
        }

        /// <inheritdoc />
        public ModificationPromise ChangeText(string newText, EditorState editorState)
        {
            return ChangeTextOperation.ChangeText(newText, editorState);
        }

        /// <inheritdoc />
        public ModificationPromise ChangeText(int offset, int length, string newText, EditorState editorState)
        {
            return ChangeTextOperation.ChangeText(offset, length, newText, editorState);
        }

        /// <inheritdoc />
        public ModificationPromise ExecuteCommand(ModificationCommand command, EditorState editorState)
        {
            // Passing null as args makes this overload the same as the three-argument one called
            // without arguments.
            return ExecuteCommandOperation.ExecuteCommand(command, editorState, null);
        }

        /// <inheritdoc/>
        public ModificationPromise ExecuteCommand(ModificationCommand command, EditorState editorState, string[] args)
        {
            return ExecuteCommandOperation.ExecuteCommand(command, editorState, args);
        }

        /// <inheritdoc />
        public ModificationPromise Delete(EditorState editorState)
        {
            // Only the editor state is passed, so what gets deleted is decided entirely from it.
            return DeleteOperation.Delete(editorState);
        }

        /// <inheritdoc />
        public ModificationPromise ChangeTexts(string[] newTexts, EditorState editorState)
        {
            return ChangeTextOperation.ChangeTexts(newTexts, editorState);
        }

        /// <inheritdoc />
        public ModificationPromise ChangeTexts(string[] newTexts, int[] offsets, int[] lengths, EditorState editorState)
        {
            // The three arrays are passed through unchecked, so any length or null checks happen
            // in ChangeTextOperation.
            return ChangeTextOperation.ChangeTexts(newTexts, offsets, lengths, editorState);
        }

        /// <inheritdoc />
        public ModificationPromise ReplaceBlockTexts(BlockTexts[] blockTexts, EditorState editorState)
        {
            return ReplaceBlockTextsOperation.ReplaceTexts(blockTexts, editorState);
        }

        /// <inheritdoc />
        public ModificationPromise RemoveBlockPin(EditorState editorState)
        {
            // No pin name is passed, so which pin is removed comes only from the editor state.
            return RemoveBlockPinOperation.RemoveBlockPin(editorState);
        }

        /// <inheritdoc />
        public ModificationPromise AddBlockPin(string newPinName, string defaultValue, EditorState editorState)
        {
            return AddBlockPinOperation.AddBlockPin(newPinName, defaultValue, editorState);
        }

    }
}
