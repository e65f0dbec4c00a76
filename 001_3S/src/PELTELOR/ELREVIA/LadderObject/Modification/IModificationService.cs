using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Modification {
	/// <summary>
	/// Interface for the modification service.
	/// </summary>
	[ReleasedInterface]
	public interface IModificationService {
		/// <summary>
		/// Insert ladder elements into an existing network.
		/// </summary>
		/// <param name="newElements">The elements to insert.</param>
		/// <param name="editorState">context parameters: target path of insertion or target position on the PowerRail</param>
		/// <returns>The object defining the data model modifiactions caused by the modification service call.</returns>
		ModificationPromise Insert(ILadderElement[] newElements, EditorState editorState);
		
        /// <summary>
        /// Insert a network using copy and Paste -> from Multicomponent mode 
        /// </summary>
        /// <param name="newNetworks">List of Networks to Insert</param>
        /// <param name="editorState">context paremters for NineBoxen</param>
        /// <returns>object with paste edit data for the ModificationService 
        /// You need to do the normalization by calling ModificationPromise.CreateDataModel</returns>
        ModificationPromise Insert(Network[] newNetworks, EditorState editorState);

		/// <summary>
		/// Changes a text element.
		/// </summary>
		/// <param name="newText">The new text.</param>
		/// <param name="editorState">context params to specify where to apply the change</param>
		/// <returns>The object defining the data model modifiactions caused by the modification service call.</returns>
		ModificationPromise ChangeText(string newText, EditorState editorState);

		/// <summary>
		/// Changes a text element (applies a text modification in order to keep offsets valid).
		/// </summary>
		/// <param name="offset">The text offset.</param>
		/// <param name="length">The text length.</param>
		/// <param name="newText">The new text.</param>
		/// <param name="editorState">context params to specify where to apply the change</param>
		/// <returns>The object defining the data model modifiactions caused by the modification service call.</returns>
		ModificationPromise ChangeText(int offset, int length, string newText, EditorState editorState);

		/// <summary>
		/// Executes a modification command.
		/// </summary>
		/// <param name="command">The command to execute.</param>
		/// <param name="editorState">context params to specify where to apply the change</param>
		/// <returns>The object defining the data model modifiactions caused by the modification service call.</returns>
		ModificationPromise ExecuteCommand(ModificationCommand command, EditorState editorState);

		/// <summary>
		/// Deletes something.
		/// </summary>
		/// <param name="editorState">context params to specify where to apply the change</param>
		/// <returns>The object defining the data model modifiactions caused by the modification service call.</returns>
		ModificationPromise Delete(EditorState editorState);
	}
}
