using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Bookmarks;
using PELTELOR.ElreVia.Breakpoints;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ELREVIA.LadderEditor;
using PELTELOR.ELREVIA.LadderEditor.Editing;
using PELTELOR.ELREVIA.LadderEditor.LegacyConversion;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Modification;

namespace PELTELOR.ELREVIA.Example
{
	/// <summary>
	/// The example host: it plays the IDE for the LD editor. It opens the JSON file named on the command line, or
	/// an empty LD object, and shows the editor beside its toolbox items, with the IDE commands the editor answers.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Host.LoadApLayer();
			// --legacy FILE opens the POU of FILE as a legacy LD object: its LD object is empty, and it holds the file's model.
			var legacy = args.Length == 2 && args[0] == "--legacy";
			var file = args.LastOrDefault();
			var name = file == null ? "PLC_PRG" : Path.GetFileNameWithoutExtension(file);
			var editor = legacy ? Host.OpenEditor(Host.LoadModel(null), name, Host.LoadModel(file)) : Host.OpenEditor(Host.LoadModel(file), name);
			Application.Run(new HostForm(editor));
		}
	}

	internal sealed class HostForm : Form
	{
		private readonly LadderEditor.LadderEditor _editor;

		public HostForm(LadderEditor.LadderEditor editor)
		{
			_editor = editor;
			Text = "LD editor - " + editor.GetObjectToRead().Name;
			Width = 1000;
			Height = 700;

			editor.Dock = DockStyle.Fill;
			var toolbox = new ListBox { Dock = DockStyle.Left, Width = 160 };
			toolbox.Items.AddRange(editor.ToolBoxItems.Select(item => (object)new ToolboxEntry(item)).ToArray());
			toolbox.MouseDown += (sender, e) =>
			{
				var index = toolbox.IndexFromPoint(e.Location);
				if (index >= 0)
					toolbox.DoDragDrop(((ToolboxEntry)toolbox.Items[index]).Item.CreateDataObject(), DragDropEffects.Copy);
			};

			var menu = new MenuStrip();
			var fileMenu = new ToolStripMenuItem("&File");
			fileMenu.DropDownItems.Add("Save as &JSON...", null, (sender, e) => SaveAsJson());
			fileMenu.DropDownItems.Add("&Print to PNG pages...", null, (sender, e) => Print());
			var editMenu = new ToolStripMenuItem("&Edit");
			AddCommand(editMenu, "&Undo", Constants.GUID_EDITUNDO, Keys.Control | Keys.Z);
			AddCommand(editMenu, "&Redo", Constants.GUID_EDITREDO, Keys.Control | Keys.Y);
			AddCommand(editMenu, "Cu&t", Constants.GUID_EDITCUT, Keys.Control | Keys.X);
			AddCommand(editMenu, "&Copy", Constants.GUID_EDITCOPY, Keys.Control | Keys.C);
			AddCommand(editMenu, "&Paste", Constants.GUID_EDITPASTE, Keys.Control | Keys.V);
			AddCommand(editMenu, "&Delete", Constants.GUID_EDITDELETE, Keys.Delete);
			editMenu.DropDownItems.Add(new ToolStripMenuItem("&Find and replace...", null, (sender, e) => new FindReplaceDialog(_editor)
				{ StartPosition = FormStartPosition.Manual, Location = new Point(Right - 360, Top + 90) }.Show(this)) { ShortcutKeys = Keys.Control | Keys.H });
			// The editor's element commands, as the IDE lists them; they act on the editor in front.
			var commandsMenu = new ToolStripMenuItem("&Commands");
			foreach (var command in new IStandardCommand[] { new SwitchEdgeDetectionCommand(), new SwitchStorageCommand(), new UpdateParametersCommand(), new RemoveUnusedFBCallParametersCommand() })
			{
				var item = new ToolStripMenuItem(command.Name, null, (sender, e) => command.ExecuteBatch(command.CreateBatchArguments()));
				commandsMenu.DropDownItems.Add(item);
				commandsMenu.DropDownOpening += (sender, e) => item.Enabled = command.Enabled;
			}
			// The legacy conversion converts the legacy LD object in front and shows what the command reported.
			var legacyConversion = new LegacyConversionCommand();
			var convert = new ToolStripMenuItem(legacyConversion.Name, null, (sender, e) =>
			{
				legacyConversion.ExecuteBatch(legacyConversion.CreateBatchArguments());
				var reported = PELTELOR.ElreVia.Core.Engine.Instance.MessageService.Messages.Last();
				MessageBox.Show(this, reported.Text, legacyConversion.Name, MessageBoxButtons.OK, reported.IsError ? MessageBoxIcon.Error : MessageBoxIcon.Information);
			});
			commandsMenu.DropDownItems.Add(convert);
			commandsMenu.DropDownOpening += (sender, e) => convert.Enabled = legacyConversion.IsVisible(false);
			// The branch commands take the end of the branch to move, then (Ctrl+click) where it goes.
			commandsMenu.DropDownItems.Add("&Open branch", null, (sender, e) => _editor.ModifyItemByBranchCommand(ModificationCommand.OpenBranch, false));
			commandsMenu.DropDownItems.Add("&Close branch", null, (sender, e) => _editor.ModifyItemByBranchCommand(ModificationCommand.CloseBranch, false));
			// Online: log in and out, write or force the prepared values, and set breakpoints and bookmarks at the
			// network of the selection.
			var online = new ToolStripMenuItem("&Online");
			var login = new ToolStripMenuItem("&Logged in") { CheckOnClick = true };
			login.CheckedChanged += (sender, e) =>
			{
				if (login.Checked)
					Host.GoOnline(_editor);
				else
					_editor.OnlineState = new OnlineState();
			};
			online.DropDownItems.Add(login);
			online.DropDownItems.Add(new ToolStripMenuItem("&Write values", null, (sender, e) => OnlineManager.Instance.WritePreparedValues(false)) { ShortcutKeys = Keys.Control | Keys.F7 });
			online.DropDownItems.Add(new ToolStripMenuItem("&Force values", null, (sender, e) => OnlineManager.Instance.WritePreparedValues(true)) { ShortcutKeys = Keys.F7 });
			online.DropDownItems.Add(new ToolStripMenuItem("Toggle &breakpoint", null, (sender, e) => ToggleAtSelection(true)) { ShortcutKeys = Keys.F9 });
			online.DropDownItems.Add("Toggle book&mark", null, (sender, e) => ToggleAtSelection(false));
			// The IDE's compiler: its errors in the LD object become messages on their items.
			var build = new ToolStripMenuItem("&Build");
			build.DropDownItems.Add(new ToolStripMenuItem("&Build", null, (sender, e) => Host.Build(_editor)) { ShortcutKeys = Keys.F11 });
			menu.Items.AddRange(new ToolStripItem[] { fileMenu, editMenu, commandsMenu, build, online });

			Controls.Add(editor);
			Controls.Add(toolbox);
			Controls.Add(menu);
			MainMenuStrip = menu;
			Shown += (sender, e) => _editor.OnVisibilityChanged(true);
		}

		private readonly Dictionary<Keys, Guid> _editKeys = new Dictionary<Keys, Guid>();

		/// <summary>
		/// The keys of the Edit menu always reach the editor, which decides whether it takes the command; while a text box
		/// has the focus (the editor's inline editor), they are the text box's own.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (!_editKeys.TryGetValue(keyData, out var command) || FromHandle(msg.HWnd) is TextBoxBase)
				return base.ProcessCmdKey(ref msg, keyData);
			if (_editor.CanExecuteStandardCommand(command))
				_editor.ExecuteStandardCommand(command);
			return true;
		}

		private void AddCommand(ToolStripMenuItem menu, string text, Guid command, Keys keys)
		{
			_editKeys.Add(keys, command);
			var item = new ToolStripMenuItem(text, null, (sender, e) => _editor.ExecuteStandardCommand(command)) { ShortcutKeyDisplayString = new KeysConverter().ConvertToString(keys) };
			menu.DropDownItems.Add(item);
			menu.DropDownOpening += (sender, e) => item.Enabled = _editor.CanExecuteStandardCommand(command);
		}

		private void ToggleAtSelection(bool breakpoint)
		{
			_editor.GetSelection(out long position, out int _);
			if (position < 0)
				return;
			position = _editor.ModifyPositionForBookmark(position);
			if (!breakpoint)
			{
				if (BookmarkManager.Instance.GetBookmark(_editor.ProjectHandle, _editor.ObjectGuid, position) != null)
					BookmarkManager.Instance.ClearBookmark(_editor.ProjectHandle, _editor.ObjectGuid, position);
				else
					BookmarkManager.Instance.SetBookmark(_editor.ProjectHandle, _editor.ObjectGuid, position);
				return;
			}
			var application = _editor.OnlineState.OnlineApplication;
			var set = BPManager.Instance.GetBreakpoints(application, _editor.ProjectHandle, _editor.ObjectGuid).FirstOrDefault(bp => bp.Position == position);
			if (set != null)
				BPManager.Instance.ClearBreakpoint(set);
			else if (application != Guid.Empty)
				BPManager.Instance.SetBreakpoint(application, _editor.ProjectHandle, _editor.ObjectGuid, position);
		}

		private void SaveAsJson()
		{
			using (var dialog = new SaveFileDialog { Filter = "JSON (*.json)|*.json" })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					File.WriteAllText(dialog.FileName, LadderServices.Serialization.Serialize(_editor.GetImplementationObject(false).DataModel));
			}
		}

		/// <summary>
		/// The IDE's print loop: it asks the editor's print painter for page after page, here onto A4 pages at
		/// 100 dpi with a margin of half an inch, and saves each page as a PNG file.
		/// </summary>
		private void Print()
		{
			using (var dialog = new SaveFileDialog { Filter = "PNG pages (*.png)|*.png", FileName = "page.png" })
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				var painter = ((IPrintableEx)_editor).CreatePrintPainter(0, 0);
				var bounds = new Rectangle(50, 50, 727, 1069);
				var more = true;
				for (var page = 0; more; page++)
				{
					using (var bitmap = new Bitmap(827, 1169))
					{
						using (var g = Graphics.FromImage(bitmap))
						{
							g.Clear(Color.White);
							more = painter.PaintPage(g, bounds, page);
						}
						bitmap.Save(Path.Combine(Path.GetDirectoryName(dialog.FileName), Path.GetFileNameWithoutExtension(dialog.FileName) + "-" + (page + 1) + ".png"));
					}
				}
			}
		}

		private sealed class ToolboxEntry
		{
			public ToolboxEntry(PELTELOR.ElreVia.ToolBox.IToolBoxItem item)
			{
				Item = item;
			}

			public PELTELOR.ElreVia.ToolBox.IToolBoxItem Item { get; }

			public override string ToString() => Item.Text;
		}
	}
}
