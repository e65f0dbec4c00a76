/*
 * Tests each job of ModificationService, plus compound selection, normalization detection and
 * sequentialization, on models from LibraryJobsTests.FourNetworks or built inline. State wraps
 * everything a job needs into an EditorState: the model, its identification model, the project
 * locus, the parsed selection paths and an optional drop path. A service call on that state
 * returns a promise, which is null when the job is refused, and Run invokes the promise and prints
 * one network's sequence. Results are compared as text in the model's notation: -|x|- is a
 * contact, (x) a coil, {{..,..}} a closed parallel, {..,..} an open parallel and [..] a block.
 * Several tests reuse one model across calls, because each promise returns a new model and leaves
 * its input as it was.
 */
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Analysis;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification;
using PELTELOR.ELREVIA.Tests.AP;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.Services
{
	/// <summary>One test a job of modification and normalization, on LibraryJobsTests.FourNetworks.</summary>
	public class ModificationJobsTests
	{
		/// <summary>
		/// Shared with ModificationRulesTests through its using static.
		/// </summary>
		internal static readonly ModificationService Service = new ModificationService();

		/// <summary>
		/// Parses the network/indices#part text form used in every test.
		/// </summary>
		internal static ILadderPath P(string path) => LadderServices.Identification.ParsePath(path);

		/// <summary>The editor's state for a model: its identification, the POU's locus, a selection and a drop path.</summary>
		internal static EditorState State(LadderDataModel model, string[] selection, string drop = null)
		{
			// The layer is loaded and a project declared on every call, before the editor state is
			// built.
			Ide.LoadApLayer();
			var locus = Ide.DeclareProject();
			// A null selection becomes empty and a null drop becomes EditorState.NoDropPath; every
			// state is marked as a Command edit.
			return new EditorState(model, LadderServices.Identification.CreateIdentificationModel(model), locus,
				(selection ?? new string[0]).Select(P).ToArray(), drop == null ? EditorState.NoDropPath : P(drop), KindOfEdit.Command);
		}

		/// <summary>Runs a promise and gives the resulting network's sequence in the model's notation.</summary>
		internal static string Run(ModificationPromise promise, int network, out ModificationResult result)
		{
			// A refused job gives a null promise, so the test fails here instead of with a
			// NullReferenceException at the call.
			Assert.NotNull(promise);
			result = promise();
			// Only the chosen network is printed, picked by its index in the resulting model.
			return result.DataModel.Networks[network].Sequence.ToString();
		}

		internal static string Run(ModificationPromise promise, int network = 0) => Run(promise, network, out _);

		/// <summary>
		/// Each insert starts from a fresh FourNetworks model with no selection, so no result
		/// depends on an earlier insert.
		/// </summary>
		private static string Insert(ILadderElement element, string drop, int network = 0)
			=> Run(Service.Insert(new[] { element }, State(LibraryJobsTests.FourNetworks(), null, drop)), network);

		[Fact]
		public void InsertsEachToolboxItemWhereItIsDropped()
		{
			// In n1, index 0 is start, index 1 is the closed parallel and index 2 is the coil.
			// Before 2 therefore puts the new contact between the parallel and the coil.
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-|new|-(+motor)", Insert(Contact("new"), "n1/0/2#Before"));
			// n1/0/1/0 is the upper branch of the parallel, and Last appends the new contact after
			// b.
			Assert.Equal("-|start|-{{-|b|-|new|,-|!c|}}-(+motor)", Insert(Contact("new"), "n1/0/1/0#Last"));
			// Dropping below the first element opens a parallel. Its upper branch holds the whole
			// rest of the sequence, and its lower branch holds the new contact.
			Assert.Equal("-{-|start|-{{-|b|,-|!c|}}-(+motor),-|new|}", Insert(Contact("new"), "n1/0/0#Below"));
			// Below the coil, a coil, a jump, a return or an output variable each ends up as the
			// lower branch of a new open parallel.
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-{-(+motor),-(q2)}", Insert(Coil("q2"), "n1/0/2#Below"));
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-{-(+motor),->L2}", Insert(new Jump("L2", false), "n1/0/2#Below"));
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-{-(+motor),-<RETURN>}", Insert(new Return(false), "n1/0/2#Below"));
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-{-(+motor),-!ov}", Insert(new OutVariable(Op("ov")), "n1/0/2#Below"));
			// An input variable prints with '?' before its operand.
			Assert.Equal("-?iv-|start|-{{-|b|,-|!c|}}-(+motor)", Insert(new InVariable(Op("iv")), "n1/0/0#Before"));
			// An empty structured text block prints as '' inside double brackets, followed by its
			// EN and ENO pins.
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-[['' In:EN:- Out:ENO:]]-(+motor)",
				Insert(new StructuredTextBlock(string.Empty, In("EN"), Out("ENO")), "n1/0/2#Before"));
			// The block keeps its empty pin names and its ??? type. An unwired input prints a bare
			// '-', while the wired one prints '-?' followed by its ??? variable.
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-[??? In::- In::-???? Out::]-(+motor)",
				Insert(new Block("???", null, CallType.None, new[] { In(""), In("", new InVariable(Op("???"))) }, new[] { Out("") }, false, false), "n1/0/2#Before"));
			// Inserted into the timer's main input, the chain moves before the block, as normal form wants it.
			Assert.Equal("-|new|-|run|-[TON ^timer1 *fb In:IN:- In:PT:-?T#5S Out:Q: Out:ET:!elapsed]-(lamp)", Insert(Contact("new"), "n2/0/0/1/0/0#Before", 1));

			// A network dropped on path n2 goes in front of n2. It has no id yet, so the check
			// finds it by its title.
			var network = Service.Insert(new[] { new Network(null, "new", null, null, false, Sequence.Void) }, State(LibraryJobsTests.FourNetworks(), null, "n2"));
			Assert.Equal(new[] { "n1", null, "n2", "n3", "n4" }, network().DataModel.Networks.Select(n => n.Title == "new" ? null : n.Id));
		}

		[Fact]
		public void DeletesElementsBranchesAndNetworks()
		{
			// Deleting start leaves the parallel at the head of the sequence.
			Assert.Equal("-{{-|b|,-|!c|}}-(+motor)", Run(Service.Delete(State(LibraryJobsTests.FourNetworks(), new[] { "n1/0/0" }))));
			// Deleting c empties the lower branch, and the parallel, now with one branch,
			// dissolves into b.
			Assert.Equal("-|start|-|b|-(+motor)", Run(Service.Delete(State(LibraryJobsTests.FourNetworks(), new[] { "n1/0/1/1/0" }))));
			// With the contacts of both branches gone, the parallel disappears entirely.
			Assert.Equal("-|start|-(+motor)", Run(Service.Delete(State(LibraryJobsTests.FourNetworks(), new[] { "n1/0/1/0/0", "n1/0/1/1/0" }))));
			// A path with only a network id deletes the whole network.
			var withoutTimer = Service.Delete(State(LibraryJobsTests.FourNetworks(), new[] { "n2" }))();
			Assert.Equal(new[] { "n1", "n3", "n4" }, withoutTimer.DataModel.Networks.Select(n => n.Id));
		}

		[Fact]
		public void ChangesTheTextsOfOperandsNetworksAndBlocks()
		{
			var model = LibraryJobsTests.FourNetworks();
			// Every Change starts from the same unchanged model, since each promise builds a new
			// one.
			ModificationResult Change(string text, string path) => Service.ChangeText(text, State(model, new[] { path }))();
			// n1/0/0 is the start contact and /0 below it is its operand. #OperandExpression edits
			// the operand's text and #OperandComment its comment.
			Assert.Equal("-|go|-{{-|b|,-|!c|}}-(+motor)", Change("go", "n1/0/0/0#OperandExpression").DataModel.Networks[0].Sequence.ToString());
			Assert.Equal("the start", ((Contact)Change("the start", "n1/0/0/0#OperandComment").DataModel.Networks[0].Sequence.Elements[0]).Operand.Comment);
			Assert.Equal("Begin", Change("Begin", "n1#NetworkTitle").DataModel.Networks[0].Title);
			Assert.Equal("new", Change("new", "n1#NetworkComment").DataModel.Networks[0].Comment);
			Assert.Equal("L1", Change("L1", "n1#NetworkLabel").DataModel.Networks[0].Label);
			// In n3, index 1 is the jump, whose target L2 becomes L9.
			Assert.Equal("-|>x|->L9", Change("L9", "n3/0/1#JumpTarget").DataModel.Networks[2].Sequence.ToString());
			// n2/0/0/0 is the block's instance operand, timer1, which is renamed here to t9.
			Assert.Equal("-[TON ^t9 *fb In:IN:-|run| In:PT:-?T#5S Out:Q: Out:ET:!elapsed]-(lamp)", Change("t9", "n2/0/0/0#OperandExpression").DataModel.Networks[1].Sequence.ToString());
			// A new block type takes the pins of its prototype.
			Assert.Equal("-[MyFb ^timer1 *fb In:IN:-|run| In:PV:-? Out:Q:]-(lamp)", Change("MyFb", "n2/0/0#BlockType").DataModel.Networks[1].Sequence.ToString());

			// Replaces 2 characters from index 1 of "start", so "ta" becomes "XX", giving "sXXrt".
			Assert.Equal("-|sXXrt|-{{-|b|,-|!c|}}-(+motor)", Run(Service.ChangeText(1, 2, "XX", State(model, new[] { "n1/0/0/0#OperandExpression" }))));
			// The texts pair with the selection paths by position: A goes to start in n1, and B
			// goes to the coil operand in n2.
			var both = Service.ChangeTexts(new[] { "A", "B" }, State(model, new[] { "n1/0/0/0#OperandExpression", "n2/0/1/0#OperandExpression" }))();
			Assert.Equal("-|A|-{{-|b|,-|!c|}}-(+motor)", both.DataModel.Networks[0].Sequence.ToString());
			Assert.EndsWith("-(B)", both.DataModel.Networks[1].Sequence.ToString());
		}

		[Fact]
		public void ExecutesTheCommandsOfTheEditor()
		{
			var model = LibraryJobsTests.FourNetworks();
			// Each command starts from the same unchanged model, and the network argument picks
			// which network is printed.
			string Command(ModificationCommand command, string path, int network = 0) => Run(Service.ExecuteCommand(command, State(model, new[] { path })), network);
			Assert.Equal("-|!start|-{{-|b|,-|!c|}}-(+motor)", Command(ModificationCommand.SetNegation, "n1/0/0"));
			Assert.Equal("-|start|-{{-|b|,-|c|}}-(+motor)", Command(ModificationCommand.UnsetNegation, "n1/0/1/1/0"));
			Assert.Equal("-|>start|-{{-|b|,-|!c|}}-(+motor)", Command(ModificationCommand.SetEdgeRising, "n1/0/0"));
			Assert.Equal("-|<start|-{{-|b|,-|!c|}}-(+motor)", Command(ModificationCommand.SetEdgeFalling, "n1/0/0"));
			// n3 starts with the rising-edge contact on x, and SetEdgeNone drops the edge.
			Assert.Equal("-|x|->L2", Command(ModificationCommand.SetEdgeNone, "n3/0/0", 2));
			// '+' and '-' on a coil mark its storage; SetStorageNone removes the sign.
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-(-motor)", Command(ModificationCommand.SetStorageReset, "n1/0/2"));
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-(motor)", Command(ModificationCommand.SetStorageNone, "n1/0/2"));
			// SetEn adds an EN input first. run ends up on EN, and IN gets a ??? input variable.
			Assert.Equal("-[TON ^timer1 *fb EN In:EN:-|run| In:IN:-???? In:PT:-?T#5S Out:Q: Out:ET:!elapsed]-(lamp)", Command(ModificationCommand.SetEn, "n2/0/0", 1));
			Assert.True(Service.ExecuteCommand(ModificationCommand.SetOutCommented, State(model, new[] { "n1" }))().DataModel.Networks[0].OutCommented);

			// The selection is the end of the lower branch and the drop is the end of the upper
			// branch. The closed parallel opens, and the coil moves into the upper branch.
			var opened = Service.ExecuteCommand(ModificationCommand.OpenBranch, State(model, new[] { "n1/0/1/1#Last" }, "n1/0/1/0#Last"))().DataModel;
			Assert.Equal("-|start|-{-|b|-(+motor),-|!c|}", opened.Networks[0].Sequence.ToString());
			// Closing with the drop placed before the coil in the upper branch gives back the
			// original n1.
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-(+motor)", Run(Service.ExecuteCommand(ModificationCommand.CloseBranch, State(opened, new[] { "n1/0/1/1#Last" }, "n1/0/1/0/1#Before"))));
			// A closed parallel left of the open one stays as it is.
			var behindClosed = new LadderDataModel(new[] { new Network("n1", "", "", null, false, new Sequence(
				new ParallelClosed(new Sequence(Contact("a")), new Sequence(Contact("b"))),
				new ParallelOpen(new Sequence(Contact("c"), Coil("q")), new Sequence(Contact("d"))))) });
			Assert.Equal("-{{-|a|,-|b|}}-{{-|c|,-|d|}}-(q)", Run(Service.ExecuteCommand(ModificationCommand.CloseBranch, State(behindClosed, new[] { "n1/0/1/1#Last" }, "n1/0/1/0/1#Before"))));

			// MyFb is declared with IN, PV and Q: updating puts PV in place of OLD, removing the unused pins drops PV again.
			var fb = new LadderDataModel(new[] { new Network("n5", "FB", null, null, false, new Sequence(
				new Block("MyFb", Op("fb1"), CallType.FunctionBlock, new[] { In("IN", Contact("go")), In("OLD", new InVariable(Op("5"))) }, new[] { Out("Q") }, false, false),
				Coil("done"))) });
			var updated = Service.ExecuteCommand(ModificationCommand.UpdateParameters, State(fb, new[] { "n5/0/0" }))().DataModel;
			Assert.Equal("-|go|-[MyFb ^fb1 *fb In:IN:- In:PV:-? Out:Q:]-(done)", updated.Networks[0].Sequence.ToString());
			// After the update, go stands before the block, so the block is now index 1 and the
			// selection n5/0/1 points at it.
			Assert.Equal("-|go|-[MyFb ^fb1 *fb In:IN:- Out:Q:]-(done)", Run(Service.ExecuteCommand(ModificationCommand.RemoveUnusedFBCallParameters, State(updated, new[] { "n5/0/1" }))));
		}

		[Fact]
		public void AddsAndRemovesPinsAndReplacesBlockTexts()
		{
			var model = LibraryJobsTests.FourNetworks();
			// #BlockInput appends an input after the last one, here X after PT.
			Assert.Equal("-|run|-[TON ^timer1 *fb In:IN:- In:PT:-?T#5S In:X:-? Out:Q: Out:ET:!elapsed]-(lamp)", Run(Service.AddBlockPin("X", null, State(model, new[] { "n2/0/0#BlockInput" })), 1));
			// The block's children are the instance operand, IN and PT, so n2/0/0/2 is PT, and X
			// goes in front of it.
			Assert.Equal("-|run|-[TON ^timer1 *fb In:IN:- In:X:-? In:PT:-?T#5S Out:Q: Out:ET:!elapsed]-(lamp)", Run(Service.AddBlockPin("X", null, State(model, new[] { "n2/0/0/2" })), 1));
			// #BlockOutput appends an output; Y has no variable yet.
			Assert.Equal("-|run|-[TON ^timer1 *fb In:IN:- In:PT:-?T#5S Out:Q: Out:ET:!elapsed Out:Y:!]-(lamp)", Run(Service.AddBlockPin("Y", null, State(model, new[] { "n2/0/0#BlockOutput" })), 1));
			// Removing n2/0/0/2 removes PT together with its T#5S input.
			Assert.Equal("-|run|-[TON ^timer1 *fb In:IN:- Out:Q: Out:ET:!elapsed]-(lamp)", Run(Service.RemoveBlockPin(State(model, new[] { "n2/0/0/2" })), 1));
			// Type, instance and every pin name are given, so TON on timer1 becomes TOF on t2 with
			// the same pins.
			Assert.Equal("-|run|-[TOF ^t2 *fb In:IN:- In:PT:-?T#5S Out:Q: Out:ET:!elapsed]-(lamp)",
				Run(Service.ReplaceBlockTexts(new[] { new BlockTexts("TOF", "t2", null, new[] { "IN", "PT" }, new[] { "Q", "ET" }) }, State(model, new[] { "n2/0/0" })), 1));
			// Renaming pins builds a new block; the model it started from keeps its pins, so undo gives them back.
			var before = model.Networks[1].Sequence.ToString();
			// A null entry keeps that pin's name, so only PT becomes TIME and ET becomes DONE.
			Assert.Equal("-|run|-[TON ^timer1 *fb In:IN:- In:TIME:-?T#5S Out:Q: Out:DONE:!elapsed]-(lamp)",
				Run(Service.ReplaceBlockTexts(new[] { new BlockTexts(null, null, null, new[] { null, "TIME" }, new[] { null, "DONE" }) }, State(model, new[] { "n2/0/0" })), 1));
			Assert.Equal(before, model.Networks[1].Sequence.ToString());
		}

		[Fact]
		public void ACompoundSelectionAcrossABranchKeepsTheBranch()
		{
			var model = LibraryJobsTests.FourNetworks();
			var network = model.Networks[0];
			var branch = (ParallelClosed)network.Sequence.Elements[1];
			// The four elements are passed out of model order, mixing the top level with both
			// branches.
			var selected = new[] { network.Sequence.Elements[2], branch.Branches[1].Elements[0], network.Sequence.Elements[0], branch.Branches[0].Elements[0] };
			var compound = new CompoundSelectionDataService().CreateOrderedCompoundElements(selected, LadderServices.Identification.CreateIdentificationModel(model), "n1");
			// The ordered result rebuilds the whole n1 sequence, parallel included.
			Assert.Equal("-|start|-{{-|b|,-|!c|}}-(+motor)", new Sequence(compound).ToString());
		}

		[Fact]
		public void NormalizationFindsWhatIsDueAndMakesItNormal()
		{
			var model = new LadderDataModel(new[]
			{
				new Network("a", "", "", null, false, new Sequence(Contact("x"), new ParallelClosed(new Sequence(Contact("y"))), Coil("q"))),
				new Network("b", "", "", null, false, new Sequence(new ParallelOpen(new Sequence(Contact("u")), new Sequence(Coil("v"))), Coil("w"))),
			});
			var detection = new NormalizationDetectionService();
			// a/0 and b/0 are the parallels that normalization must change: a closed parallel with
			// a single branch, and an open parallel followed by a coil.
			Assert.Equal(new[] { P("a/0"), P("b/0") }, detection.DuePaths(model, LadderServices.Identification.CreateIdentificationModel(model)));

			var normal = LadderServices.Normalization.Normalize(model, out var changed, out _);
			// changed lists the indices of the networks that normalization altered.
			Assert.Equal(new[] { 0, 1 }, changed);
			// a's lone branch is flattened into the main line, and b's trailing coil moves into
			// the upper branch of the open parallel.
			Assert.Equal(new[] { "-|x|-|y|-(q)", "-{-|u|-(w),-(v)}" }, normal.Networks.Select(n => n.Sequence.ToString()));
			// A normalized model has nothing left due.
			Assert.Empty(detection.DuePaths(normal, LadderServices.Identification.CreateIdentificationModel(normal)));
		}

		[Fact]
		public void SequentializationSplitsANestedBlockTree()
		{
			var add = new Block("ADD", null, CallType.None, new[] { In("", new InVariable(Op("a"))), In("", new InVariable(Op("b"))) }, new[] { Out("") }, false, false);
			// ADD sits inside MUL's first input, so the network holds a block tree.
			var mul = new Block("MUL", null, CallType.None, new[] { In("", add), In("", new InVariable(Op("c"))) }, new[] { Out("", "r") }, false, false);
			var model = new LadderDataModel(new[] { new Network("s", "", "", null, false, new Sequence(mul)) });
			var split = LadderServices.Sequentializing.Sequentialize(model, out var changed, out _);
			Assert.True(changed);
			// ADD is lifted out in front of MUL, with its first input a moved ahead of it, and
			// MUL's first input is left bare.
			Assert.Equal("-?a-[ADD In::- In::-?b Out::]-[MUL In::- In::-?c Out::!r]", split.Networks[0].Sequence.ToString());
		}
	}
}
