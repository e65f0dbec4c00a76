// Stand-in for the IDE framework: the ST code editor that an editor embeds for a snippet of ST. The stand-in is a
// multi-line text box that writes what is typed into the snippet's text document.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.STObject;

namespace PELTELOR.ElreVia.Controls.Controls
{
	public sealed class STSnippetControl : UserControl
	{
		private readonly TextBox _textBox;

		public STSnippetControl(Guid objectGuid, ISTImplementationObject stImplementation, IUniqueIdGenerator uniqueIdGenerator, bool bReadOnly)
		{
			STTextDocument = stImplementation.TextDocument;
			_textBox = new TextBox
			{
				Multiline = true,
				AcceptsReturn = true,
				AcceptsTab = true,
				ScrollBars = ScrollBars.Both,
				ReadOnly = bReadOnly,
				Dock = DockStyle.Fill,
				Text = STTextDocument.Text
			};
			_textBox.TextChanged += (sender, e) =>
			{
				STTextDocument.Text = _textBox.Text;
				OnTextChanged(e);
			};
			_textBox.KeyDown += (sender, e) => OnKeyDown(e);
			_textBox.LostFocus += (sender, e) => OnLostFocus(e);
			Controls.Add(_textBox);
			IecTextEditor = new TextEditor(_textBox);
		}

		public ITextDocument STTextDocument { get; }

		public IIECTextEditor IecTextEditor { get; }

		/// <summary>The editor of the snippet; the stand-in has no online mode of its own.</summary>
		public object Editor => _textBox;

		public OnlineState OnlineState { get; private set; }

		public void SetOnlineState(OnlineState onlineState)
		{
			OnlineState = onlineState;
		}

		/// <summary>True when the screen scales text to 150 % or more.</summary>
		public bool HasIncreasedZoomFactor()
		{
			using (Graphics g = CreateGraphics())
				return g.DpiX >= 144f;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_textBox.Focus();
		}

		private sealed class TextEditor : IIECTextEditor
		{
			public TextEditor(Control pane)
			{
				Panes = new[] { pane };
			}

			public Control[] Panes { get; }
		}
	}
}
