using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Modification {
	/// <summary>
	/// Interface for the modification service.
	/// </summary>
	[ReleasedInterface]
	public interface IModificationService2 : IModificationService {
		/// <summary>
		/// Changes the texts of multiple text elements.
		/// </summary>
		/// <param name="newTexts">The new text.</param>
		/// <param name="editorState">context params to specify where to apply the change</param>
		/// <returns>The object defining the data model modifiactions caused by the modification service call.</returns>
		ModificationPromise ChangeTexts(string[] newTexts, EditorState editorState);

		/// <summary>
		/// Changes the texts of multiple text elements (applies text modifications in order to keep offsets valid).
		/// </summary>
		/// <param name="newTexts">The new texts.</param>
		/// <param name="offsets">The text offsets.</param>
		/// <param name="lengths">The text lengths.</param>
		/// <param name="editorState">context params to specify where to apply the change</param>
		/// <returns>The object defining the data model modifiactions caused by the modification service call.</returns>
		ModificationPromise ChangeTexts(string[] newTexts, int[] offsets, int[] lengths, EditorState editorState);

		/// <summary>
		/// Replaces block texts.
		/// </summary>
		/// <param name="blockTexts">The new block texts to set.</param>
		/// <param name="editorState">context params to specify where to apply the change</param>
		/// <returns>All modifications.</returns>
		ModificationPromise ReplaceBlockTexts(BlockTexts[] blockTexts, EditorState editorState);

        /// <summary>
        /// Removes a block pin
        /// </summary>
        /// <param name="editorState">context params to specify where to apply the change</param>
        /// <returns></returns>
        ModificationPromise RemoveBlockPin(EditorState editorState);

        /// <summary>
        /// Adds a new block pin 
        /// </summary>
        /// <param name="newPinName">pin name</param>
        /// <param name="defaultValue">default value</param>
        /// <param name="editorState">context params to specify where to apply the change</param>
        /// <returns></returns>
        ModificationPromise AddBlockPin(string newPinName, string defaultValue, EditorState editorState);
    }
}
