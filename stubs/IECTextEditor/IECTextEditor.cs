// Stand-in for the IDE framework: the single-line IEC text editor. Its stand-in is a plain TextBox: it keeps the
// text and selection and passes typed characters to the user input callback; it parses nothing and offers no
// IntelliSense or input assistant.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.IECTextEditor
{
	/// <summary>The items to offer for the text before the caret.</summary>
	public delegate string[] IntelliSenseItemsCallback(string text, int caretPosition);

	/// <summary>A multi-line IEC text editor, shown in one or more panes.</summary>
	public interface IIECTextEditor
	{
		Control[] Panes { get; }
	}

	public interface ISingleLineIECTextEditor
	{
		Control Control { get; }

		string Text { get; set; }

		Font Font { get; set; }

		Color BackColor { get; set; }

		Color ForeColor { get; set; }

		Rectangle Bounds { get; set; }

		int SelectionStart { get; }

		int SelectionLength { get; }

		event EventHandler TextChanged;

		void SelectAll();

		void Select(int start, int length);

		/// <summary>The callback gets each typed character (a line break as '\n'); true means it consumed it.</summary>
		void SetUserInputCallback(Func<char, bool> callback);
	}

	public interface ISingleLineIECTextEditor9 : ISingleLineIECTextEditor
	{
		bool ConsiderIntelliSenseOptions { get; set; }

		Guid InputAssistantGuid { get; set; }

		IInputAssistantCategory[] InputAssistantCategories { get; set; }

		void SetIntelliSenseItemsCallback(IntelliSenseItemsCallback callback);

		void SetInputAssistantArgumentsFormatters(IInputAssistantArgumentsFormatter formatter1, IInputAssistantArgumentsFormatter formatter2,
			IInputAssistantArgumentsFormatter formatter3, IInputAssistantArgumentsFormatter formatter4, IInputAssistantArgumentsFormatter formatter5);
	}

	/// <summary>
	/// A single-line TextBox. It is the control itself, so its focus events are the editor's. Enter reaches the
	/// user input callback as '\n'; a character the callback consumes is not typed.
	/// </summary>
	public sealed class SingleLineIECTextEditor : TextBox, ISingleLineIECTextEditor9
	{
		private Func<char, bool> _userInputCallback;

		public Control Control => this;

		public bool ConsiderIntelliSenseOptions { get; set; }

		public Guid InputAssistantGuid { get; set; }

		public IInputAssistantCategory[] InputAssistantCategories { get; set; }

		public void SetUserInputCallback(Func<char, bool> callback)
		{
			_userInputCallback = callback;
		}

		public void SetIntelliSenseItemsCallback(IntelliSenseItemsCallback callback)
		{
		}

		public void SetInputAssistantArgumentsFormatters(IInputAssistantArgumentsFormatter formatter1, IInputAssistantArgumentsFormatter formatter2,
			IInputAssistantArgumentsFormatter formatter3, IInputAssistantArgumentsFormatter formatter4, IInputAssistantArgumentsFormatter formatter5)
		{
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			char c = e.KeyChar == '\r' ? '\n' : e.KeyChar;
			if (_userInputCallback != null && _userInputCallback(c))
			{
				e.Handled = true;
				return;
			}
			base.OnKeyPress(e);
		}
	}
}
