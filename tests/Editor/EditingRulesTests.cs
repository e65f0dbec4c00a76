/*
 * Each test opens the FiveNetworks model and tries edits that the editor refuses, then checks that
 * network n1 prints exactly as it did before.
 */
using System.Windows.Forms;
using PELTELOR.ELREVIA.LadderEditor;
using PELTELOR.ELREVIA.LadderEditor.Editing.Toolbox;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Editor.EditorDriver;

namespace PELTELOR.ELREVIA.Tests.Editor
{
	/// <summary>The refusals that editing rests on: nothing changes where the edit is not allowed.</summary>
	public class EditingRulesTests
	{
		[Fact]
		public void InsertsWhereNoneIsAllowedChangeNothing()
		{
			using (var ld = new EditorDriver(EditingJobsTests.FiveNetworks()))
			{
				var before = ld.Sequence(0);
				// Both insert calls report false: a coil at n1's #Last spot with these flags, and
				// a contact with no position.
				Assert.False(ld.Editor.InsertItemByCommand(ItemType.Coil, P("n1/0#Last"), false, true));
				Assert.False(ld.Editor.InsertItemByCommand(ItemType.Contact, null, true, false));
				// Plain text is not ladder data, so dropping it changes nothing.
				ld.Drop(new DataObject(DataFormats.Text, "not LD"), "n1/0/2#Before");
				Assert.Equal(before, ld.Sequence(0));
			}
		}

		[Fact]
		public void UndoAndRedoWithNothingToDoAndForeignClipboardDataChangeNothing()
		{
			using (var ld = new EditorDriver(EditingJobsTests.FiveNetworks()))
			{
				var before = ld.Sequence(0);
				// A fresh editor has nothing to undo or redo; running both anyway neither throws
				// nor changes the model.
				Assert.False(ld.Editor.CanExecuteStandardCommand(Constants.GUID_EDITUNDO));
				Assert.False(ld.Editor.CanExecuteStandardCommand(Constants.GUID_EDITREDO));
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITUNDO);
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITREDO);
				Assert.Equal(before, ld.Sequence(0));

				// Text on the clipboard leaves paste disabled, and forcing it changes nothing.
				Clipboard.SetText("not LD");
				ld.Select("n1/0/2#Before");
				Assert.False(ld.Editor.CanExecuteStandardCommand(Constants.GUID_EDITPASTE));
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITPASTE);
				Assert.Equal(before, ld.Sequence(0));
			}
		}
	}
}
