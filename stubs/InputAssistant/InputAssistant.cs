// Stand-in for the IDE framework: the input assistant, the dialog that picks a symbol from categories. The dialog
// is not shown: its stand-in answers with the text a caller put into Selection.
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.InputAssistant
{
	/// <summary>A category of symbols that the input assistant offers.</summary>
	public interface IInputAssistantCategory
	{
	}

	/// <summary>Writes the arguments that the input assistant adds to a picked call.</summary>
	public interface IInputAssistantArgumentsFormatter
	{
	}

	/// <summary>Adds no arguments.</summary>
	public sealed class EmptyInputAssistantArgumentsFormatter : IInputAssistantArgumentsFormatter
	{
		public static readonly EmptyInputAssistantArgumentsFormatter SINGLETON = new EmptyInputAssistantArgumentsFormatter();

		private EmptyInputAssistantArgumentsFormatter()
		{
		}
	}

	public interface IInputAssistantService
	{
		/// <summary>The text picked, or null when cancelled.</summary>
		string Invoke(IInputAssistantCategory[] categories, IInputAssistantArgumentsFormatter formatter1, IInputAssistantArgumentsFormatter formatter2,
			IInputAssistantArgumentsFormatter formatter3, IInputAssistantArgumentsFormatter formatter4, IInputAssistantArgumentsFormatter formatter5,
			int nProjectHandle, Guid objectGuid, Control owner);
	}

	/// <summary>The input assistant dialog: it returns Selection (null, as if cancelled, until a caller sets it).</summary>
	public sealed class InputAssistantService : IInputAssistantService
	{
		/// <summary>The text the user picks in the dialog.</summary>
		public static string Selection { get; set; }

		public string Invoke(IInputAssistantCategory[] categories, IInputAssistantArgumentsFormatter formatter1, IInputAssistantArgumentsFormatter formatter2,
			IInputAssistantArgumentsFormatter formatter3, IInputAssistantArgumentsFormatter formatter4, IInputAssistantArgumentsFormatter formatter5,
			int nProjectHandle, Guid objectGuid, Control owner)
		{
			return Selection;
		}
	}
}
