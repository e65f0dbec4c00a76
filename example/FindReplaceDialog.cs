using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PELTELOR.ELREVIA.LadderObject.FindReplace;

namespace PELTELOR.ELREVIA.Example
{
	/// <summary>
	/// The IDE's find and replace over the LD object in front: Find next selects the next hit of the text in the object's
	/// texts (after the last, the first again), and Replace replaces the selected hit through the editor's undoable replace.
	/// </summary>
	internal sealed class FindReplaceDialog : Form
	{
		private readonly LadderEditor.LadderEditor _editor;
		private readonly TextBox _find = new TextBox { Left = 95, Top = 10, Width = 220 };
		private readonly TextBox _replace = new TextBox { Left = 95, Top = 40, Width = 220 };
		private readonly Label _status = new Label { Left = 10, Top = 105, Width = 305 };
		private long _hit = -1;

		public FindReplaceDialog(LadderEditor.LadderEditor editor)
		{
			_editor = editor;
			Text = "Find and replace";
			Width = 340;
			Height = 165;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			var findNext = new Button { Text = "Find next", Left = 95, Top = 72 };
			var replace = new Button { Text = "Replace", Left = 180, Top = 72 };
			findNext.Click += (sender, e) => Find(hit => _editor.ComparePositions(hit, _hit) > 0);
			replace.Click += (sender, e) => Replace();
			Controls.AddRange(new Control[]
			{
				new Label { Text = "Find:", Left = 10, Top = 13, Width = 80 }, _find,
				new Label { Text = "Replace with:", Left = 10, Top = 43, Width = 80 }, _replace, findNext, replace, _status,
			});
			AcceptButton = findNext;
		}

		/// <summary>Selects the first hit that the condition takes, or else the first hit; says so when there is none.</summary>
		private void Find(Func<long, bool> condition)
		{
			var implementation = _editor.GetImplementationObject(false);
			var identification = implementation.IdentificationModel;
			var hits = new FindReplaceService().CollectSearchableTextBlocks(implementation.DataModel, identification)
				.SelectMany(block => Regex.Matches(block.Text, Regex.Escape(_find.Text), RegexOptions.IgnoreCase).Cast<Match>()
					.Where(match => match.Length > 0)
					.Select(match => identification.Convert(identification.Convert(block.PositionIds[1], out short _), (short)match.Index)))
				.ToList();
			hits.Sort(_editor.ComparePositions);
			_hit = hits.Where(condition).Concat(hits).DefaultIfEmpty(-1).First();
			_status.Text = _hit < 0 ? "'" + _find.Text + "' was not found." : string.Empty;
			_editor.Select(_hit, _find.Text.Length);
		}

		/// <summary>Replaces the selected hit and finds the next one; without a selected hit, it finds one.</summary>
		private void Replace()
		{
			var identification = _editor.GetImplementationObject(false).IdentificationModel;
			var field = identification.Convert(_hit, out short offset);
			_editor.GetSelection(out long selected, out int _);
			if (field == null || selected != identification.Convert(field, 0) || !_editor.UndoableReplace(_hit, _find.Text.Length, _replace.Text))
			{
				Find(hit => _editor.ComparePositions(hit, _hit) > 0);
				return;
			}
			var end = _editor.GetImplementationObject(false).IdentificationModel.Convert(field, (short)(offset + _replace.Text.Length));
			Find(hit => _editor.ComparePositions(hit, end) >= 0);
		}
	}
}
