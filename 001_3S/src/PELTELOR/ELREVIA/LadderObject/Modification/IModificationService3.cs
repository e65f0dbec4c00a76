using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Modification
{
	/// <summary>
	/// Interface for the modification service.
	/// </summary>
	[ReleasedInterface]
	public interface IModificationService3 : IModificationService2 {
		/// <summary>
		/// Executes a modification command.
		/// </summary>
		/// <param name="command">The command to execute</param>
		/// <param name="editorState">context params to specify where to apply the change</param>
		/// <param name="args">Command arguments</param>
		/// <returns></returns>
		ModificationPromise ExecuteCommand(ModificationCommand command, EditorState editorState, string[] args);
	}
}
