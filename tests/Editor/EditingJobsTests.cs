/*
 * Drives the editor through EditorDriver as a user would, with toolbox drops, edit menu commands,
 * inline text editing, keys and mouse, drag and drop, element commands, find and replace, build
 * messages and legacy conversion. Each test checks the result in the printed sequence of a
 * network. Every test starts from FiveNetworks or a model extended from it, so the expected
 * strings rest on that model: network n1 prints as -|start|-{{-|b|,-|!c|}}-(+motor). Sequence
 * takes a zero-based network index, while paths name networks by id and end in a part or spot such
 * as #Before or #OperandExpression.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ELREVIA.LadderEditor;
using PELTELOR.ELREVIA.LadderEditor.Editing;
using PELTELOR.ELREVIA.LadderEditor.Editing.Toolbox;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ELREVIA.LadderObject.Modification;
using PELTELOR.ELREVIA.Tests.Services;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Editor.EditorDriver;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.Editor
{
	/// <summary>One test a job of editing, through the editor as the example host opens it.</summary>
	public class EditingJobsTests
	{
		/// <summary>LibraryJobsTests.FourNetworks and a fifth network that adds two numbers.</summary>
		internal static LadderDataModel FiveNetworks()
		{
			// ADD gets two inputs fed by in-variables holding 1 and 2, and one output to sum;
			// printed, this is -?1-[ADD In::- In::-?2 Out::]-!sum, as the Blockinput drop below
			// shows.
			var add = new Block("ADD", null, CallType.None, new[] { In("", new InVariable(Op("1"))), In("", new InVariable(Op("2"))) }, new[] { Out("", "sum") }, false, false);
			var model = LibraryJobsTests.FourNetworks();
			// n5 is appended after the four networks, so it sits at index 4.
			return new LadderDataModel(model.Networks.Concat(new[] { new Network("n5", "Sum", null, null, false, new Sequence(add)) }).ToArray());
		}

		[Fact]
		public void ToolboxItemsInsertAndTheEditMenuDeletesCopiesPastesUndoesAndRedoes()
		{
			using (var ld = new EditorDriver(FiveNetworks()))
			{
				// Finds the toolbox item whose text is the ItemType name and makes the data object
				// that dragging it would carry.
				IDataObject Item(ItemType type) => ld.Editor.ToolBoxItems.Single(i => i.Text == type.ToString()).CreateDataObject();
				// Each drop is checked and then undone, so every call starts from the same network
				// text and each undo is tested as well.
				void DropAndUndo(ItemType type, string at, string expected, int network = 0)
				{
					var before = ld.Sequence(network);
					ld.Drop(Item(type), at);
					Assert.Equal(expected, ld.Sequence(network));
					ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITUNDO);
					Assert.Equal(before, ld.Sequence(network));
				}
				// #Before on element 2 inserts ahead of the coil; a new contact shows the
				// placeholder ???.
				DropAndUndo(ItemType.Contact, "n1/0/2#Before", "-|start|-{{-|b|,-|!c|}}-|???|-(+motor)");
				// #Below puts the new element in a parallel branch under the coil, so both print
				// inside {...,...}.
				DropAndUndo(ItemType.Coil, "n1/0/2#Below", "-|start|-{{-|b|,-|!c|}}-{-(+motor),-(???)}");
				DropAndUndo(ItemType.Jump, "n1/0/2#Below", "-|start|-{{-|b|,-|!c|}}-{-(+motor),->???}");
				DropAndUndo(ItemType.Return, "n1/0/2#Below", "-|start|-{{-|b|,-|!c|}}-{-(+motor),-<RETURN>}");
				DropAndUndo(ItemType.OutVariable, "n1/0/2#Below", "-|start|-{{-|b|,-|!c|}}-{-(+motor),-!???}");
				DropAndUndo(ItemType.InVariable, "n1/0/0#Before", "-????-|start|-{{-|b|,-|!c|}}-(+motor)");
				DropAndUndo(ItemType.Block, "n1/0/2#Before", "-|start|-{{-|b|,-|!c|}}-[??? In::- In::-???? Out::]-(+motor)");
				DropAndUndo(ItemType.StructuredTextBlock, "n1/0/2#Before", "-|start|-{{-|b|,-|!c|}}-[['' In:EN:- Out:ENO:]]-(+motor)");
				// The block is selected before a pin is dropped on its bitmap. The new input
				// becomes a third pin fed by ?, and network index 4 is n5.
				ld.Select("n5/0/0#BlockBitmap");
				DropAndUndo(ItemType.Blockinput, "n5/0/0#BlockBitmap", "-?1-[ADD In::- In::-?2 In::-? Out::]-!sum", 4);
				// The new network dropped on n2's right end goes in front of n2; it is empty, so
				// it shows as null in the id list.
				ld.Drop(Item(ItemType.Network), "n2", rightEnd: true);
				Assert.Equal(new[] { "n1", null, "n2", "n3", "n4", "n5" }, ld.Model.Networks.Select(n => n.Sequence.Elements.Length == 0 ? null : n.Id));
				// After that insert n3 sits at index 3, so the new contact in n3 is read with
				// Sequence(3).
				Assert.True(ld.Editor.InsertItemByCommand(ItemType.Contact, P("n3/0/1#Before"), false, false));
				Assert.Equal("-|>x|-|???|->L2", ld.Sequence(3));

				ld.Select("n1/0/0");
				// Deleting the selected first element removes the start contact; undo brings it
				// back and redo removes it again.
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITDELETE);
				Assert.Equal("-{{-|b|,-|!c|}}-(+motor)", ld.Sequence(0));
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITUNDO);
				Assert.Equal("-|start|-{{-|b|,-|!c|}}-(+motor)", ld.Sequence(0));
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITREDO);
				Assert.Equal("-{{-|b|,-|!c|}}-(+motor)", ld.Sequence(0));

				ld.Select("n3/0/1");
				// Cutting n3's element 1 and pasting it before n4's element 1 moves the ???
				// contact: n3 is left with -|>x|->L2 and n4, now at index 4, gains it.
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITCUT);
				ld.Select("n4/0/1#Before");
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITPASTE);
				Assert.Equal("-|>x|->L2", ld.Sequence(3));
				Assert.Equal("-|!done|-|???|-<RETURN>", ld.Sequence(4));

				ld.Select("n4");
				// A whole copied network pasted with n1 selected goes ahead of n1, so six networks
				// become seven and the copy of n4 is at index 0.
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITCOPY);
				ld.Select("n1");
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITPASTE);
				Assert.Equal(7, ld.Model.Networks.Length);
				Assert.Equal("-|!done|-|???|-<RETURN>", ld.Sequence(0));
			}
		}

		[Fact]
		public void InlineEditingChangesOperandsTitlesCommentsBlocksAndStCodeAndEscapeCancels()
		{
			var model = FiveNetworks();
			// n6 holds an ST block between a contact and a coil for the ST code edit at the end;
			// appended after five networks, it is at index 5.
			var st = new Network("n6", null, null, null, false, new Sequence(Contact("e"), new StructuredTextBlock("y := 1;", In("EN"), Out("ENO")), Coil("f")));
			using (var ld = new EditorDriver(new LadderDataModel(model.Networks.Concat(new[] { st }).ToArray())))
			{
				ld.Select("n1/0/0/0#OperandExpression");
				// A letter typed on a selected operand opens the inline editor with that letter as
				// its text.
				ld.Type('g');
				Assert.Equal("g", ld.InlineTextControl.Text);
				// Enter, given as the key press '\r', commits the text.
				ld.EditInline("go", '\r');
				Assert.Equal("-|go|-{{-|b|,-|!c|}}-(+motor)", ld.Sequence(0));

				ld.Select("n1/0/0/0#OperandExpression");
				// A space opens the editor too; Escape (char 27) then drops the typed text, so the
				// sequence is unchanged.
				ld.Type(' ');
				ld.EditInline("stop", (char)27);
				Assert.Equal("-|go|-{{-|b|,-|!c|}}-(+motor)", ld.Sequence(0));

				// A double click on the title opens its editor already holding the current title.
				ld.Click("n1#NetworkTitle", clicks: 2);
				Assert.Equal("Start", ld.InlineTextControl.Text);
				ld.EditInline("Begin", '\r');
				Assert.Equal("Begin", ld.Model.Networks[0].Title);

				ld.Select("n1#NetworkComment");
				// Enter on a selected comment opens its editor.
				ld.Type('\r');
				ld.EditInline("Motor runs", '\r');
				Assert.Equal("Motor runs", ld.Model.Networks[0].Comment);

				// Path n2/0/0/0 is the instance operand of the timer block; renaming it keeps the
				// type and all the pins.
				ld.Select("n2/0/0/0#OperandExpression");
				ld.Type(' ');
				ld.EditInline("timer2", '\r');
				Assert.Equal("-[TON ^timer2 *fb In:IN:-|run| In:PT:-?T#5S Out:Q: Out:ET:!elapsed]-(lamp)", ld.Sequence(1));

				// After DeclareProject, changing the type to MyFb rebuilds the pins: IN keeps its
				// contact, PV appears unfed, and the pins that MyFb lacks are gone.
				AP.Ide.DeclareProject();
				ld.Select("n2/0/0#BlockType");
				ld.Type(' ');
				// Block type and ST code commit on Ctrl+Enter given as a key down, not as a key
				// press.
				ld.EditInline("MyFb", Keys.Control | Keys.Return);
				Assert.Equal("-[MyFb ^timer2 *fb In:IN:-|run| In:PV:-? Out:Q:]-(lamp)", ld.Sequence(1));

				ld.Select("n6/0/1#BlockSTCode");
				ld.Type(' ');
				ld.EditInline("y := 2;", Keys.Control | Keys.Return);
				Assert.Equal("-|e|-[['y := 2;' In:EN:- Out:ENO:]]-(f)", ld.Sequence(5));
			}
		}


		[Fact]
		public void KeysAndTheMouseMoveTheSelection()
		{
			using (var ld = new EditorDriver(FiveNetworks()))
			{
				// With nothing selected yet, a typed key has nothing to act on.
				ld.Type(' ');
				// The key goes unhandled, and still nothing is selected.
				ld.Type('a');
				Assert.Empty(ld.Selected);
				ld.Select("n1/0/0");
				ld.Press(Keys.Right);
				Assert.Equal(new[] { "n1/0/1" }, ld.Selected);
				// Shift+Right adds the first element inside the parallel block and keeps the old
				// one; Distinct leaves out any repeat in the reported list.
				ld.Press(Keys.Right | Keys.Shift);
				Assert.Equal(new[] { "n1/0/1", "n1/0/1/0/0" }, ld.Selected.Distinct());
				// Down moves to the same place in the lower branch.
				ld.Press(Keys.Down);
				Assert.Equal(new[] { "n1/0/1/1/0" }, ld.Selected);
				ld.Press(Keys.Home);
				Assert.Equal(new[] { "n1/0/0" }, ld.Selected);
				// End goes to the #Last spot of the sequence; Ctrl+End and Ctrl+Home go to the
				// last and first networks.
				ld.Press(Keys.End);
				Assert.Equal(new[] { "n1/0#Last" }, ld.Selected);
				ld.Press(Keys.Control | Keys.End);
				Assert.Equal(new[] { "n5" }, ld.Selected);
				ld.Press(Keys.Control | Keys.Home);
				Assert.Equal(new[] { "n1" }, ld.Selected);
				ld.Press(Keys.PageDown);
				Assert.Equal(new[] { "n5" }, ld.Selected);
				// A click on the operand text selects that part, not the whole contact.
				ld.Click("n1/0/1/0/0/0#OperandExpression");
				Assert.Equal(new[] { "n1/0/1/0/0/0#OperandExpression" }, ld.Selected);
			}
		}


		[Fact]
		public void DragAndDropMovesAndCopiesElementsAndNetworksOverTheMarkersItShows()
		{
			using (var ld = new EditorDriver(FiveNetworks()))
			{
				// Drag data tagged with the editor's own guid is moved on drop; the drop from
				// another guid below is copied.
				var guid = ld.Editor.ObjectGuid;
				// Wraps the model elements at the given paths in drag data of the LD element
				// format, tagged with a source editor guid.
				IDataObject Elements(Guid source, params string[] paths) => CommonDataObjectHelper.CreateDataObject(
					paths.Select(p => (ILadderElement)ld.Editor.GetImplementationObject(false).IdentificationModel.GetObject(P(p))).ToArray(), "LD_DragDropData", source);

				var start = Elements(guid, "n1/0/0");
				ld.Select("n1/0/0");
				// Own data over a valid spot reports Move.
				Assert.Equal(DragDropEffects.Move, ld.DragOver(start, "n3/0/1#Before"));
				Assert.True(ld.Editor.ShowPositionMarkers(P("n3/0/1#Before")));
				// Markers show only at the spot under the drag, and after Leave they show nowhere.
				Assert.False(ld.Editor.ShowPositionMarkers(P("n1/0#Last")));
				ld.Leave();
				Assert.False(ld.Editor.ShowPositionMarkers(P("n3/0/1#Before")));

				// The drop moves start out of n1 and into n3, ahead of the jump.
				ld.Drop(start, "n3/0/1#Before");
				Assert.Equal("-{{-|b|,-|!c|}}-(+motor)", ld.Sequence(0));
				Assert.Equal("-|>x|-|start|->L2", ld.Sequence(2));

				// Data from another editor is copied.
				ld.Drop(Elements(Guid.NewGuid(), "n4/0/0"), "n1/0/1#Before");
				// The copy lands before the coil in n1, while n4 keeps its own done contact.
				Assert.Equal("-{{-|b|,-|!c|}}-|!done|-(+motor)", ld.Sequence(0));
				Assert.Equal("-|!done|-<RETURN>", ld.Sequence(3));

				ld.Select("n5");
				// Networks travel in their own data format. With n5 selected and this editor's
				// guid, the drop moves n5 in front of n2.
				var network = CommonDataObjectHelper.CreateDataObject(new[] { ld.Model.Networks[4] }, "LD_NW_DragDropData_NW", guid);
				ld.Drop(network, "n2", rightEnd: true);
				Assert.Equal(new[] { "n1", "n5", "n2", "n3", "n4" }, ld.Model.Networks.Select(n => n.Id));
				// The order is now n1, n5, n2, n3, n4, so index 4 is n4. From a foreign guid it is
				// copied in front of n1, giving six networks with n4's copy first.
				ld.Drop(CommonDataObjectHelper.CreateDataObject(new[] { ld.Model.Networks[4] }, "LD_NW_DragDropData_NW", Guid.NewGuid()), "n1", rightEnd: true);
				Assert.Equal(6, ld.Model.Networks.Length);
				Assert.Equal("-|!done|-<RETURN>", ld.Sequence(0));
			}
		}


		[Fact]
		public void TheElementCommandsSwitchEdgesAndStorageAndUpdateOrTrimBlockPins()
		{
			var model = FiveNetworks();
			var fb = new Network("n6", null, null, null, false, new Sequence(Contact("go"),
				new Block("MyFb", Op("fb1"), CallType.FunctionBlock, new[] { In("IN"), In("OLD", new InVariable(Op("5"))) }, new[] { Out("Q") }, false, false), Coil("done")));
			using (var ld = new EditorDriver(new LadderDataModel(model.Networks.Concat(new[] { fb }).ToArray())))
			{
				AP.Ide.DeclareProject();
				// Checks that the command is enabled for the current selection, runs it through
				// its batch path with the arguments it builds itself, and returns the network's
				// text.
				string Run(IStandardCommand command, int network)
				{
					Assert.True(command.Enabled);
					command.ExecuteBatch(command.CreateBatchArguments());
					return ld.Sequence(network);
				}
				// Each run cycles the edge: none, then rising (>), falling (<) and none again. The
				// selection is set again before each run.
				var edge = new SwitchEdgeDetectionCommand();
				Assert.Equal(new[] { "ladder", "modify", "switchedgedetection" }, edge.BatchCommand);
				ld.Select("n1/0/0");
				Assert.StartsWith("-|>start|-", Run(edge, 0));
				ld.Select("n1/0/0");
				Assert.StartsWith("-|<start|-", Run(edge, 0));
				ld.Select("n1/0/0");
				Assert.StartsWith("-|start|-", Run(edge, 0));

				// Storage cycles the same way: Set (+), then Reset (-), none, and Set again.
				var storage = new SwitchStorageCommand();
				ld.Select("n1/0/2");
				Assert.EndsWith("-(-motor)", Run(storage, 0));
				ld.Select("n1/0/2");
				Assert.EndsWith("-(motor)", Run(storage, 0));
				ld.Select("n1/0/2");
				Assert.EndsWith("-(+motor)", Run(storage, 0));

				// The branch commands take the end of the branch to move and where it goes.
				ld.Select("n1/0/1/1#Last");
				// The branch end selected first is moved and the added one is its target. The coil
				// joins the upper branch, leaving the parallel open; CloseBranch then joins it
				// back.
				ld.AddToSelection("n1/0/1/0#Last");
				Assert.True(ld.Editor.ModifyItemByBranchCommand(ModificationCommand.OpenBranch, false));
				Assert.Equal("-|start|-{-|b|-(+motor),-|!c|}", ld.Sequence(0));
				ld.Select("n1/0/1/1#Last");
				ld.AddToSelection("n1/0/1/0/1#Before");
				Assert.True(ld.Editor.ModifyItemByBranchCommand(ModificationCommand.CloseBranch, false));
				Assert.Equal("-|start|-{{-|b|,-|!c|}}-(+motor)", ld.Sequence(0));

				ld.Select("n6/0/1#BlockBitmap");
				// Updating adds MyFb's PV pin and drops OLD along with its in-variable 5; removing
				// unused parameters then takes away the PV pin that nothing feeds.
				Assert.Equal("-|go|-[MyFb ^fb1 *fb In:IN:- In:PV:-? Out:Q:]-(done)", Run(new UpdateParametersCommand(), 5));
				ld.Select("n6/0/1#BlockBitmap");
				Assert.Equal("-|go|-[MyFb ^fb1 *fb In:IN:- Out:Q:]-(done)", Run(new RemoveUnusedFBCallParametersCommand(), 5));
			}
		}


		[Fact]
		public void FindAndReplaceRunThroughTheEditorAndMessagesShowOnTheirItems()
		{
			using (var ld = new EditorDriver(FiveNetworks()))
			{
				var identification = ld.Editor.GetImplementationObject(false).IdentificationModel;
				// A path plus a character offset converts to one long position, the form that find
				// and replace work on.
				long Position(string path, short offset = 0) => identification.Convert(P(path), offset);
				var start = Position("n1/0/0/0#OperandExpression");
				var lamp = Position("n2/0/1/0#OperandExpression");
				// Positions compare in model order: start in n1 comes before lamp in n2.
				Assert.True(ld.Editor.ComparePositions(start, lamp) < 0);
				Assert.True(ld.Editor.ComparePositions(lamp, start) > 0);
				Assert.Equal(0, ld.Editor.ComparePositions(start, start));

				// Selecting 3 characters from offset 1 selects the whole operand: GetSelection
				// reports offset 0 and length 5, the length of start.
				ld.Editor.Select(Position("n1/0/0/0#OperandExpression", 1), 3);
				Assert.Equal(new[] { "n1/0/0/0#OperandExpression" }, ld.Selected);
				ld.Editor.GetSelection(out var position, out var length);
				Assert.Equal(start, position);
				Assert.Equal(5, length);

				// Replacing 3 characters from offset 1 in start gives s, XYZ, t.
				Assert.True(ld.Editor.UndoableReplace(Position("n1/0/0/0#OperandExpression", 1), 3, "XYZ"));
				Assert.Equal("-|sXYZt|-{{-|b|,-|!c|}}-(+motor)", ld.Sequence(0));
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITUNDO);
				Assert.Equal("-|start|-{{-|b|,-|!c|}}-(+motor)", ld.Sequence(0));

				// The message is bound to the position id of the b operand, so its text shows as
				// the tooltip there and not over start's contact.
				var operand = identification.GetPositionId(identification.GetObject(P("n1/0/1/0/0/0")));
				PELTELOR.ElreVia.Core.Engine.Instance.MessageStorage.Add(ld.Editor.ProjectHandle, ld.Editor.ObjectGuid,
					new PELTELOR.ElreVia.Core.Messages.CompilerMessage("Identifier 'b' not defined", operand, true, "C", 77));
				ld.Hover("n1/0/1/0/0/0#OperandExpression");
				Assert.Equal("Identifier 'b' not defined", ld.Tooltip.Trim());
				ld.Hover("n1/0/0");
				Assert.Equal(string.Empty, ld.Tooltip.Trim());
			}
		}


		[Fact]
		public void TheBuildShowsTheCompilersErrorsOnTheirItemsAndNoneOnACorrectNetwork()
		{
			// A coil followed by a contact is what the build reports on; this network is added as
			// n6, at index 4.
			var broken = new Network("n6", "Broken", null, null, false, new Sequence(Coil("q"), Contact("a")));
			using (var ld = new EditorDriver(new LadderDataModel(LibraryJobsTests.FourNetworks().Networks.Concat(new[] { broken }).ToArray())))
			{
				// The host build stores messages for the object, and the contact after the coil
				// gets one that begins with Contact.
				Example.Host.Build(ld.Editor);
				ld.Hover("n6/0/1/0#OperandExpression");
				Assert.StartsWith("Contact ", ld.Tooltip.Trim());
				ld.Hover("n1/0/0/0#OperandExpression");
				Assert.Equal(string.Empty, ld.Tooltip.Trim());

				ld.Select("n6");
				// With n6 deleted, a rebuild leaves no message for the object, so earlier ones are
				// cleared.
				ld.Editor.ExecuteStandardCommand(Constants.GUID_EDITDELETE);
				Example.Host.Build(ld.Editor);
				Assert.Empty(PELTELOR.ElreVia.Core.Engine.Instance.MessageStorage.GetMessages(ld.Editor.ProjectHandle, ld.Editor.ObjectGuid));
			}
		}

		[Fact]
		public void TheLegacyConversionCommandConvertsTheLegacyObjectInFrontAndReportsTheCountOrTheError()
		{
			var legacy = new LadderDataModel(new[]
			{
				new Network("a", "", "", null, false, new Sequence(Contact("x"), new ParallelClosed(new Sequence(Contact("y"))), Coil("q"))),
				new Network("b", "", "", null, false, new Sequence(Contact("run"), Coil("lamp"))),
			});
			// The open object is empty; the legacy model is handed to the host for the command to
			// convert.
			using (var ld = new EditorDriver(new LadderDataModel(new Network[0]), legacyContent: legacy))
			{
				var command = new LadderEditor.LegacyConversion.LegacyConversionCommand();
				var messages = PELTELOR.ElreVia.Core.Engine.Instance.MessageService.Messages;
				// The command is visible while there is a legacy object and hidden once it is
				// converted.
				Assert.True(command.IsVisible(false));
				command.ExecuteBatch(command.CreateBatchArguments());
				Assert.Equal("1 object(s) converted.", messages.Last().Text);
				// The closed parallel with a single branch converts to its contents in line:
				// -|x|-|y|-(q).
				Assert.Equal(new[] { "-|x|-|y|-(q)", "-|run|-(lamp)" }, ld.Control.CurrentDM.Networks.Select(n => n.Sequence.ToString()));
				Assert.False(command.IsVisible(false));

				// Naming the already converted object as handle@guid runs the command again and
				// ends in an error that names PLC_PRG.
				command.ExecuteBatch(new[] { $"{ld.Editor.ProjectHandle}@{ld.Editor.ObjectGuid}" });
				Assert.True(messages.Last().IsError);
				Assert.Contains("PLC_PRG", messages.Last().Text);
				Assert.Contains("no legacy LD object", messages.Last().Text);
			}
		}
	}
}
