using System;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ELREVIA.LadderObject.Modification;

namespace PELTELOR.ELREVIA.LadderEditor.Util
{
    /// <summary>
    /// One edit of the editor's LD object: Redo puts the model of the modification result into the
    /// object, Undo the model the edit started from; both then reload the editor.
    /// </summary>
    internal sealed class EditAction : IUndoableAction
    {
        private readonly LadderEditor _editor;
        private readonly EditorState _oldState;
        private readonly ModificationResult _result;

        internal EditAction(LadderEditor editor, EditorState oldState, ModificationResult result)
        {
            _editor = editor;
            _oldState = oldState;
            _result = result;
        }

        public void Undo()
        {
            Apply(_oldState.DataModel);
        }

        public void Redo()
        {
            Apply(_result.DataModel);
        }

        private void Apply(LadderObject.LadderDataModel dataModel)
        {
            var implObject = _editor.GetImplementationObject(true);
            if (implObject == null)
                throw new InvalidOperationException("The LD object cannot be modified.");
            implObject.DataModel = dataModel;
            _editor.Reload();
        }
    }
}
