/*
 * Tests that drive the ladder implementation object, its comparer, its refactoring and the symbol
 * information service the way the IDE calls them. Before each test the constructor registers the
 * AP layer's services and declares a project holding PLC_PRG (with start and count) and the
 * function block MyFb, so the names, types and addresses the asserts expect exist. Each
 * refactoring test keys a dictionary by the position id of one model element and puts under it one
 * reference with an offset, a length and an operation. It then reads the DataModel back from the
 * object, because the object is checked against the model it holds after the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.LadderObjectAP;
using PELTELOR.ELREVIA.LadderObjectAP.Compare;
using PELTELOR.ELREVIA.LadderObjectAP.LanguageModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Refactoring;
using PELTELOR.ElreVia.VarDeclObject;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.AP
{
	/// <summary>One test a job of the AP layer, as the IDE reaches it.</summary>
	public class ApJobsTests
	{
		/// <summary>
		/// The project handle and PLC_PRG's object guid from DeclareProject; symbol lookups take
		/// the locus itself and refactoring calls take its ObjectGuid.
		/// </summary>
		private readonly Locus _locus;

		/// <summary>
		/// xUnit builds a new instance for every test, so this setup runs again before each one.
		/// </summary>
		public ApJobsTests()
		{
			Ide.LoadApLayer();
			_locus = Ide.DeclareProject();
		}

		/// <summary>A normalized network: start feeds the IN pin of a MyFb block, count its PV pin, and Q drives lamp.</summary>
		private static LadderDataModel FbModel()
		{
			// Element 0 of the sequence is the contact, element 1 this block and element 2 the
			// coil; BlockOf and the coil lookups below depend on that order.
			var block = new Block("MyFb", Op("fb1"), CallType.FunctionBlock,
				new[] { In("IN"), In("PV", new InVariable(Op("count"))) }, new[] { Out("Q") }, false, false);
			return new LadderDataModel(new[] { new Network("n1", "", "", "", false, new Sequence(Contact("start"), block, Coil("lamp"))) });
		}

		/// <summary>
		/// Reads DataModel again on every call, so after a refactoring it returns the block of the
		/// resulting model rather than the one captured before.
		/// </summary>
		private static Block BlockOf(LadderImplementationObject implementation) => (Block)implementation.DataModel.Networks[0].Sequence.Elements[1];

		[Fact]
		public void TheObjectHoldsItsModelAndAnswersTextsByPosition()
		{
			// The owner must be set before the provider is asked, because the test reads the POU's
			// name through the provided object's OwnerObject.
			var implementation = new LadderImplementationObject(TwoNetworks());
			var pou = new POUObject("PLC_PRG", implementation);
			implementation.OwnerObject = pou;
			var provided = new LadderImplementationObjectProvider().GetLadderImplementationObject(pou.MetaObject.Object);
			Assert.Same(implementation, provided);
			Assert.Equal("PLC_PRG", provided.OwnerObject.MetaObject.Name);

			var operand = ((Contact)provided.DataModel.Networks[0].Sequence.Elements[0]).Operand;
			// The position joins the operand's path, narrowed to its expression, with offset 2.
			// With length 2 and bComplete false the text is "ar", the letters at 2 and 3 of
			// "start". With bComplete true the whole operand comes back and length becomes 5.
			var position = provided.IdentificationModel.Convert(provided.IdentificationModel.GetPath(operand).WithPart(LadderPathPart.OperandExpression), 2);
			var length = 2;
			Assert.Equal("ar", ((IEmbeddedObject)provided).GetContentString(ref position, ref length, false));
			Assert.Equal("start", ((IEmbeddedObject)provided).GetContentString(ref position, ref length, true));
			Assert.Equal(5, length);

			// After a new DataModel is assigned, a path taken from the new model must resolve to
			// that same operand instance.
			provided.DataModel = TwoNetworks(firstContact: "stop");
			var newOperand = ((Contact)provided.DataModel.Networks[0].Sequence.Elements[0]).Operand;
			Assert.Same(newOperand, provided.IdentificationModel.GetObject(provided.IdentificationModel.GetPath(newOperand)));
		}

		[Fact]
		public void TheComparerTellsEqualObjectsFromDifferentOnes()
		{
			// A comment difference makes the objects unequal unless the fourth argument,
			// bIgnoreComments, is true.
			var comparer = new LadderImplementationObjectComparer();
			Assert.True(comparer.AcceptsObjectType(typeof(LadderImplementationObject)));
			Assert.False(comparer.AcceptsObjectType(typeof(string)));
			var left = new LadderImplementationObject(TwoNetworks());
			Assert.True(comparer.CheckEquality(left, new LadderImplementationObject(TwoNetworks()), false, false, false));
			Assert.False(comparer.CheckEquality(left, new LadderImplementationObject(TwoNetworks(firstContact: "x")), false, false, false));
			var otherComment = new LadderImplementationObject(TwoNetworks(comment: "new comment"));
			Assert.False(comparer.CheckEquality(left, otherComment, false, false, false));
			Assert.True(comparer.CheckEquality(left, otherComment, false, true, false));
		}

		/// <summary>
		/// The position id of a model element, the key under which the IDE hands over that
		/// element's references.
		/// </summary>
		private static long PositionOf(LadderImplementationObject implementation, object element)
			=> implementation.IdentificationModel.GetPositionId(element);

		[Fact]
		public void RenamingAVariableChangesEveryOperandThatNamesIt()
		{
			var implementation = new LadderImplementationObject(FbModel());
			var operand = ((Contact)implementation.DataModel.Networks[0].Sequence.Elements[0]).Operand;
			// Offset 0 and length 5 cover all of "start" in the contact's operand.
			var references = new Dictionary<long, ICrossRefCollection>
			{
				[PositionOf(implementation, operand)] = new Ide.References(0, 5, new Ide.Rename { OldName = "start", NewName = "go" }),
			};
			Assert.True(implementation.PerformRefactoring(Ide.Project, _locus.ObjectGuid, references));
			Assert.Equal("go", ((Contact)implementation.DataModel.Networks[0].Sequence.Elements[0]).Operand.Expression);

			// In a block's instance only the named occurrence changes, not the same letters in another name.
			var fbs = new LadderImplementationObject(new LadderDataModel(new[] { new Network("n1", "", "", "", false, new Sequence(
				Contact("start"), new Block("MyFb", Op("fbs[fb]"), CallType.FunctionBlock, new[] { In("IN") }, new[] { Out("Q") }, false, false))) }));
			var instance = BlockOf(fbs).Instance;
			// In "fbs[fb]" the letters at 4 and 5 are the second "fb", so offset 4 and length 2
			// reach only that occurrence.
			references = new Dictionary<long, ICrossRefCollection>
			{
				[PositionOf(fbs, instance)] = new Ide.References(4, 2, new Ide.Rename { OldName = "fb", NewName = "i" }),
			};
			Assert.True(fbs.PerformRefactoring(Ide.Project, _locus.ObjectGuid, references));
			Assert.Equal("fbs[i]", BlockOf(fbs).Instance.Expression);
		}

		[Fact]
		public void RenamingASignatureChangesTheBlockType()
		{
			var implementation = new LadderImplementationObject(FbModel());
			var block = BlockOf(implementation);
			// Setting Signature makes this a signature rename: length 4 covers "MyFb" at the
			// block's position, and the instance fb1 must stay as it was.
			var references = new Dictionary<long, ICrossRefCollection>
			{
				[PositionOf(implementation, block)] = new Ide.References(0, 4, new Ide.Rename { OldName = "MyFb", NewName = "Counter", Signature = Ide.MyFb }),
			};
			Assert.True(implementation.PerformRefactoring(Ide.Project, _locus.ObjectGuid, references));
			var renamed = BlockOf(implementation);
			Assert.Equal("Counter", renamed.BlockType);
			Assert.Equal("fb1", renamed.Instance.Expression);
		}

		[Fact]
		public void AddingAVariableAddsAPinToTheBlock()
		{
			var implementation = new LadderImplementationObject(FbModel());
			var block = BlockOf(implementation);
			// An input-scope variable with NoDefault is added as a new last pin; the asserts
			// expect its sequence to hold the _REFACTOR_ marker.
			var references = new Dictionary<long, ICrossRefCollection>
			{
				[PositionOf(implementation, block)] = new Ide.References(0, 0, new Ide.AddVariable { Name = "Reset", Scope = VarDeclarationScope.Input, CallParameterMode = AddCallParameterMode.NoDefault }),
			};
			Assert.True(implementation.PerformRefactoring(Ide.Project, _locus.ObjectGuid, references));
			var changed = BlockOf(implementation);
			Assert.Equal(new[] { "IN", "PV", "Reset" }, changed.Inputs.Select(i => i.Pin.Name));
			Assert.Contains("_REFACTOR_", changed.Inputs[2].Sequence.ToString());
		}

		[Fact]
		public void RemovingAVariableRemovesItsPinAndMarksItsOperands()
		{
			var implementation = new LadderImplementationObject(FbModel());
			var block = BlockOf(implementation);
			var lamp = ((Coil)implementation.DataModel.Networks[0].Sequence.Elements[2]).Operand;
			// The three references remove the PV pin (length 2), mark the coil's lamp (length 4)
			// and mark the instance fb1 (length 3).
			var references = new Dictionary<long, ICrossRefCollection>
			{
				[PositionOf(implementation, block.Inputs[1])] = new Ide.References(0, 2, new Ide.RemoveVariable()),
				[PositionOf(implementation, lamp)] = new Ide.References(0, 4, new Ide.RemoveVariable()),
				[PositionOf(implementation, block.Instance)] = new Ide.References(0, 3, new Ide.RemoveVariable()),
			};
			Assert.True(implementation.PerformRefactoring(Ide.Project, _locus.ObjectGuid, references));
			var changed = BlockOf(implementation);
			Assert.Equal(new[] { "IN" }, changed.Inputs.Select(i => i.Pin.Name));
			Assert.Equal("_REFACTOR_", changed.Instance.Expression);
			Assert.Equal("_REFACTOR_", ((Coil)implementation.DataModel.Networks[0].Sequence.Elements[2]).Operand.Expression);
		}

		[Fact]
		public void SymbolInformationComesFromOperatorsAndDeclarations()
		{
			// LoadApLayer registered this service, so LadderServices must return an instance of
			// it.
			var symbols = LadderServices.SymbolInformation;
			Assert.IsType<SymbolInformationService>(symbols);

			// The prototype's instance is the "???" placeholder; only IN and PV become input pins,
			// because MyFb's hidden and tmp variables are left out.
			var prototype = symbols.GetPrototypeBlock("MyFb", _locus);
			Assert.Equal(CallType.FunctionBlock, prototype.CallType);
			Assert.Equal("???", prototype.Instance.Expression);
			Assert.Equal(new[] { "IN", "PV" }, prototype.Inputs.Select(i => i.Pin.Name));
			Assert.Equal(new[] { "Q" }, prototype.Outputs.Select(o => o.Pin.Name));

			var add = symbols.GetOperatorInformation("ADD");
			Assert.Equal(Operator.Add, add.Operator);
			Assert.False(add.IsComparisonOperator);
			Assert.True(symbols.GetOperatorInformation("GE").IsComparisonOperator);
			var conversion = symbols.GetOperatorInformation("INT_TO_REAL");
			// INT_TO_REAL converts from INT to REAL and allows at most one input pin; a function
			// block name is not an operator and gives null.
			Assert.Equal(Tuple.Create("INT", "REAL", 1), Tuple.Create(conversion.From, conversion.To, conversion.MaxInputPinCount));
			Assert.Null(symbols.GetOperatorInformation("MyFb"));

			// The type, address and comment come from start's declaration in PLC_PRG.
			Assert.Equal("BOOL", symbols.GetTypeOfItem("start", null, null, _locus));
			Assert.Equal("%IX0.0", symbols.GetOperandSymbolInformation("start", _locus).Address);

			var symbols2 = (ISymbolInformationService2)symbols;
			var sub = symbols.GetPrototypeBlock("SUB", _locus);
			// ADD may grow an input pin; SUB and a function block prototype may not.
			Assert.False(symbols2.CanAddPinForBlock(sub, -1));
			Assert.True(symbols2.CanAddPinForBlock(symbols.GetPrototypeBlock("ADD", _locus), -1));
			Assert.False(symbols2.CanRemovePinsForBlock(sub, new[] { 1 }));
			Assert.False(symbols2.CanAddPinForBlock(prototype, -1));
		}
	}
}
