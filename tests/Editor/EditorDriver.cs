using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ELREVIA.Example;
using PELTELOR.ELREVIA.LadderEditor.Controls;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.Tests.Editor
{
	/// <summary>
	/// The editor as the example host opens it, in a shown form, with what a user does to it: select, press keys,
	/// drop data at an element; and the model it holds.
	/// </summary>
	internal sealed class EditorDriver : IDisposable
	{
		private readonly Form _form;

		public EditorDriver(LadderDataModel model, int height = 700, LadderDataModel legacyContent = null)
		{
			Host.LoadApLayer();
			Editor = Host.OpenEditor(model, "PLC_PRG", legacyContent);
			_form = new Form { Width = 900, Height = height };
			Editor.Dock = DockStyle.Fill;
			_form.Controls.Add(Editor);
			_form.Show();
			Editor.OnVisibilityChanged(true);
			Application.DoEvents();
			Control = Editor.Controls.OfType<LadderControl>().Single();
		}

		public LadderEditor.LadderEditor Editor { get; }

		public LadderControl Control { get; }

		public LadderDataModel Model => Editor.GetImplementationObject(false).DataModel;

		public string Sequence(int network) => Model.Networks[network].Sequence.ToString();

		public static ILadderPath P(string path) => LadderServices.Identification.ParsePath(path);

		public void Select(params string[] paths)
		{
			Control.SetSelectedPaths(paths.Select(P));
		}

		/// <summary>Adds to the selection, as a Ctrl+click does.</summary>
		public void AddToSelection(string path)
		{
			Control.SetSelectedPaths(new[] { P(path) }, false, true);
		}

		public string[] Selected => Control.SelectedElements().Select(e => e.Path.ToString()).ToArray();

		/// <summary>The rectangle of the element at a path, in the control.</summary>
		public RectangleF Bounds(string path)
		{
			var found = LadderEditor.APEnvironment.LayoutService.Find(Control.CurrentLayout, new[] { P(path) }, false, out var positions).ToArray();
			var element = found.FirstOrDefault(e => e.Path.Equals(P(path))) ?? found.First();
			var position = positions[element];
			return new RectangleF(position.X + Control.AutoScrollPosition.X, position.Y + Control.AutoScrollPosition.Y, element.Width, element.Height);
		}

		/// <summary>The centre of the element at a path (or the middle of its right end), in screen coordinates.</summary>
		public Point ScreenPointOf(string path, bool rightEnd = false)
		{
			var found = LadderEditor.APEnvironment.LayoutService.Find(Control.CurrentLayout, new[] { P(path) }, false, out var positions).ToArray();
			var element = found.FirstOrDefault(e => e.Path.Equals(P(path))) ?? found.First();
			var position = positions[element];
			var x = rightEnd ? position.X + element.Width - 3 : position.X + element.Width / 2;
			var client = new Point((int)x + Control.AutoScrollPosition.X, (int)(position.Y + element.Height / 2) + Control.AutoScrollPosition.Y);
			return Control.PointToScreen(client);
		}

		/// <summary>Drags data over the element at a path and drops it there, as the system's drag and drop does.</summary>
		public DragDropEffects Drop(IDataObject data, string path, DragDropEffects allowed = DragDropEffects.All, Keys keys = Keys.None, bool rightEnd = false)
		{
			var point = ScreenPointOf(path, rightEnd);
			var args = new DragEventArgs(data, keys == Keys.Control ? 8 : 0, point.X, point.Y, allowed, DragDropEffects.None);
			Raise("OnDragEnter", args);
			Raise("OnDragOver", args);
			var effect = args.Effect;
			Raise("OnDragDrop", args);
			Application.DoEvents();
			return effect;
		}

		/// <summary>Drags data over the element at a path without dropping it; the drag stays on until Leave.</summary>
		public DragDropEffects DragOver(IDataObject data, string path)
		{
			var point = ScreenPointOf(path);
			var args = new DragEventArgs(data, 0, point.X, point.Y, DragDropEffects.All, DragDropEffects.None);
			Raise("OnDragEnter", args);
			Raise("OnDragOver", args);
			return args.Effect;
		}

		public void Leave()
		{
			Raise("OnDragLeave", EventArgs.Empty);
		}

		/// <summary>A key pressed on the control, as Windows hands it over: first as a command key, then as a key down.</summary>
		public void Press(Keys keys)
		{
			var message = new Message();
			var handled = (bool)typeof(LadderControl).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(Control, new object[] { message, keys });
			if (!handled)
				Raise("OnKeyDown", new KeyEventArgs(keys));
			Application.DoEvents();
		}

		public void Type(char c)
		{
			Raise("OnKeyPress", new KeyPressEventArgs(c));
			Application.DoEvents();
		}

		/// <summary>Moves the mouse over the element at a path.</summary>
		public void Hover(string path)
		{
			var point = Control.PointToClient(ScreenPointOf(path));
			Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, 0));
			Application.DoEvents();
		}

		/// <summary>The text of the editor's tooltip.</summary>
		public string Tooltip => (string)typeof(LadderEditor.LadderEditor).GetField("_lasttoolTipText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Editor);

		public void Click(string path, Keys modifiers = Keys.None, int clicks = 1)
		{
			var point = Control.PointToClient(ScreenPointOf(path));
			var args = new MouseEventArgs(MouseButtons.Left, clicks, point.X, point.Y, 0);
			Raise("OnMouseDown", args);
			Raise("OnMouseUp", args);
			Raise(clicks == 2 ? "OnMouseDoubleClick" : "OnMouseClick", args);
			Application.DoEvents();
		}

		/// <summary>The text control of the open inline editor, or null.</summary>
		public Control InlineTextControl => Control.Controls.OfType<Panel>().SelectMany(p => p.Controls.Cast<Control>())
			.Select(c => c is UserControl snippet ? snippet.Controls[0] : c).FirstOrDefault(c => c is TextBox);

		/// <summary>Types into the open inline editor: the text, then a key that ends the edit.</summary>
		public void EditInline(string text, char endKey)
		{
			var box = InlineTextControl;
			box.Text = text;
			Raise(box, "OnKeyPress", new KeyPressEventArgs(endKey));
			Application.DoEvents();
		}

		public void EditInline(string text, Keys endKeys)
		{
			var box = InlineTextControl;
			box.Text = text;
			Raise(box, "OnKeyDown", new KeyEventArgs(endKeys));
			Application.DoEvents();
		}

		private void Raise(string method, EventArgs args) => Raise(Control, method, args);

		private static void Raise(Control control, string method, EventArgs args)
		{
			control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null)
				.Invoke(control, new object[] { args });
		}

		public void Dispose()
		{
			_form.Dispose();
		}
	}
}
