/*
 * Checks where ModificationService refuses a job, on the FourNetworks model and on small models
 * built here. In most cases a job that can't apply gives a null promise instead of throwing. Four
 * builds a fresh editor state for each call through ModificationJobsTests.State, so each refusal
 * is checked on its own. The last test checks that a new block type keeps the EN and ENO pins and
 * the output variable.
 */
using System;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Modification;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Models;
using static PELTELOR.ELREVIA.Tests.Services.ModificationJobsTests;

namespace PELTELOR.ELREVIA.Tests.Services
{
	/// <summary>The rules that modification rests on: each dry run that fails gives no promise, and a new block type keeps the old pins.</summary>
	public class ModificationRulesTests
	{
		private static EditorState Four(string[] selection, string drop = null) => State(LibraryJobsTests.FourNetworks(), selection, drop);

		[Fact]
		public void InsertsThatBreakTheSequenceRulesAreRefused()
		{
			// A sink only ends a sequence, a source only starts one, and "above" needs a parallel.
			Assert.Null(Service.Insert(new ILadderElement[] { Coil("q2") }, Four(null, "n1/0#Last")));
			Assert.Null(Service.Insert(new ILadderElement[] { new Return(false) }, Four(null, "n1/0/2#Before")));
			Assert.Null(Service.Insert(new ILadderElement[] { new InVariable(Op("iv")) }, Four(null, "n1/0/2#Below")));
			Assert.Null(Service.Insert(new ILadderElement[] { Contact("up") }, Four(null, "n1/0/0#Above")));
			// An empty list of elements leaves nothing to insert and is refused as well.
			Assert.Null(Service.Insert(new ILadderElement[0], Four(null, "n1/0/2#Before")));
			// A drop index past the end of the sequence throws instead of returning null.
			Assert.Throws<InvalidOperationException>(() => Service.Insert(new ILadderElement[] { Contact("new") }, Four(null, "n1/0/7#Before")));
		}

		[Fact]
		public void CommandsThatDoNotFitTheElementAreRefused()
		{
			// SetStorageSet is refused both on the start contact and on the coil +motor.
			Assert.Null(Service.ExecuteCommand(ModificationCommand.SetStorageSet, Four(new[] { "n1/0/0" })));
			Assert.Null(Service.ExecuteCommand(ModificationCommand.SetStorageSet, Four(new[] { "n1/0/2" })));
			// A rising edge is refused on the coil.
			Assert.Null(Service.ExecuteCommand(ModificationCommand.SetEdgeRising, Four(new[] { "n1/0/2" })));
			// start is not negated, so UnsetNegation has nothing to unset.
			Assert.Null(Service.ExecuteCommand(ModificationCommand.UnsetNegation, Four(new[] { "n1/0/0" })));
			Assert.Null(Service.ExecuteCommand(ModificationCommand.SetEno, Four(new[] { "n2/0/0" })));
			Assert.Null(Service.ExecuteCommand(ModificationCommand.UnsetOutCommented, Four(new[] { "n1" })));
			// OpenBranch needs a drop path as well as a selection. With a drop but a selection
			// outside the parallel, it is refused too.
			Assert.Null(Service.ExecuteCommand(ModificationCommand.OpenBranch, Four(new[] { "n1/0/1/1#Last" })));
			Assert.Null(Service.ExecuteCommand(ModificationCommand.OpenBranch, Four(new[] { "n1/0/0#Last" }, "n1/0/1/0#Last")));
			// UpdateParameters is refused on a contact.
			Assert.Null(Service.ExecuteCommand(ModificationCommand.UpdateParameters, Four(new[] { "n1/0/0" })));
		}

		[Fact]
		public void EditsOfMissingOrWrongTargetsAreRefused()
		{
			// Index 9 is past the end of n1's sequence, and Delete gives null here, where Insert
			// throws.
			Assert.Null(Service.Delete(Four(new[] { "n1/0/9" })));
			// A network part on an element path is refused.
			Assert.Null(Service.ChangeText("x", Four(new[] { "n1/0/0#NetworkTitle" })));
			Assert.Null(Service.AddBlockPin("X", null, Four(new[] { "n1/0/0" })));
			// An empty selection gives no pin to remove.
			Assert.Null(Service.RemoveBlockPin(Four(new string[0])));
			// After SetEn, the block's pin 1 is EN, so neither removing it nor adding a pin at it
			// is allowed.
			var withEn = Service.ExecuteCommand(ModificationCommand.SetEn, Four(new[] { "n2/0/0" }))().DataModel;
			Assert.Null(Service.RemoveBlockPin(State(withEn, new[] { "n2/0/0/1" })));
			Assert.Null(Service.AddBlockPin("X", null, State(withEn, new[] { "n2/0/0/1" })));
		}

		[Fact]
		public void ANewBlockTypeKeepsTheOutputVariableOfABlockWithEno()
		{
			// Both flags are true and the block has EN and ENO pins, which print as ENENO after
			// the type.
			var add = new Block("ADD", null, CallType.None, new[] { In("EN", Contact("go")), In("", new InVariable(Op("count"))), In("", new InVariable(Op("7"))) },
				new[] { Out("ENO"), Out("", "total") }, true, true);
			var model = new LadderDataModel(new[] { new Network("n1", "", "", null, false, new Sequence(add, Coil("done"))) });
			// Changing ADD to MUL keeps EN, ENO, every input and the total output variable.
			Assert.Equal("-[MUL ENENO In:EN:-|go| In::-?count In::-?7 Out:ENO: Out::!total]-(done)",
				Run(Service.ChangeText("MUL", State(model, new[] { "n1/0/0#BlockType" }))));
		}
	}
}
