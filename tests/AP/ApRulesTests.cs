/*
 * Tests the edge cases that the LD object, the comparer, refactoring and symbol information rely
 * on: how nulls compare, a position with no text, a refactoring that changes nothing, prototypes
 * for functions and unknown types, and pin rules and images taken from the operator table. The
 * setup is the same as in ApJobsTests, so PLC_PRG and MyFb are declared fresh before every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObjectAP;
using PELTELOR.ELREVIA.LadderObjectAP.Compare;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Refactoring;
using PELTELOR.ElreVia.VarDeclObject;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.AP
{
	/// <summary>The rules and error paths that the LD object, compare, refactoring and symbol information rest on.</summary>
	public class ApRulesTests
	{
		private readonly Locus _locus;

		public ApRulesTests()
		{
			Ide.LoadApLayer();
			_locus = Ide.DeclareProject();
		}

		/// <summary>
		/// An embedded object that is not a ladder object, used to show that the comparer casts its
		/// arguments rather than returning false.
		/// </summary>
		private sealed class OtherObject : IEmbeddedObject
		{
			public string GetContentString(ref long nPosition, ref int nLength, bool bComplete) => string.Empty;
		}

		[Fact]
		public void CompareTreatsNullsAsTheIdeExpectsAndRefusesOtherObjects()
		{
			var comparer = new LadderImplementationObjectComparer();
			var ld = new LadderImplementationObject(TwoNetworks());
			// Two nulls are equal, while one null on either side is unequal.
			Assert.True(comparer.CheckEquality(null, null, false, false, false));
			Assert.False(comparer.CheckEquality(ld, null, false, false, false));
			Assert.False(comparer.CheckEquality(null, ld, false, false, false));
			Assert.Throws<InvalidCastException>(() => comparer.CheckEquality(ld, new OtherObject(), false, false, false));
		}

		[Fact]
		public void AContentStringOfAPositionWithoutTextIsEmpty()
		{
			var ld = new LadderImplementationObject(TwoNetworks());
			var position = ld.IdentificationModel.GetPositionId(ld.DataModel.Networks[0].Sequence.Elements[1]);
			var length = 3;
			// The element at that position has no text, so the complete content string is empty
			// and the length is set to 0.
			Assert.Equal(string.Empty, ((IEmbeddedObject)ld).GetContentString(ref position, ref length, true));
			Assert.Equal(0, length);
			// The DataModel setter rejects null instead of keeping an empty model.
			Assert.Throws<ArgumentNullException>(() => ld.DataModel = null);
		}

		/// <summary>
		/// Builds the single-entry dictionary that PerformRefactoring takes, keyed by the element's
		/// position id.
		/// </summary>
		private static Dictionary<long, ICrossRefCollection> At(LadderImplementationObject ld, object element, int offset, int length, IRefactoringOperation operation)
			=> new Dictionary<long, ICrossRefCollection> { [ld.IdentificationModel.GetPositionId(element)] = new Ide.References(offset, length, operation) };

		[Fact]
		public void RefactoringLeavesTheModelWhenNothingApplies()
		{
			var ld = new LadderImplementationObject(TwoNetworks());
			var original = ld.DataModel;
			var start = ((Contact)original.Networks[0].Sequence.Elements[0]).Operand;

			// A stale reference whose text no longer holds the old name is skipped.
			Assert.False(ld.PerformRefactoring(Ide.Project, _locus.ObjectGuid, At(ld, start, 0, 5, new Ide.Rename { OldName = "begin", NewName = "go" })));
			// A local variable gets no pin.
			var block = original.Networks[1].Sequence.Elements[0];
			Assert.False(ld.PerformRefactoring(Ide.Project, _locus.ObjectGuid, At(ld, block, 0, 0, new Ide.AddVariable { Name = "x", Scope = VarDeclarationScope.Local })));
			// When no reference applies, PerformRefactoring returns false and the object keeps the
			// same model instance, not an equal copy.
			Assert.Same(original, ld.DataModel);
		}

		[Fact]
		public void PrototypesFollowTheKindOfTheBlockType()
		{
			// Scale is declared as a function, so its prototype has the Function call type, an
			// empty instance and its return value at output index 0.
			LanguageModelManager.Instance.Declare(Ide.Project, new Signature("Scale", SignatureKind.Function,
				new Variable("X", "REAL", VarFlag.VarInput | VarFlag.VarLocal)));
			var symbols = LadderServices.SymbolInformation;

			var function = symbols.GetPrototypeBlock("Scale", _locus);
			Assert.Equal(CallType.Function, function.CallType);
			Assert.Equal(string.Empty, function.Instance.Expression);
			Assert.Equal(0, function.GetFunctionOrMethodReturnOutputIndex());

			// An unknown type still gets a block: two inputs whose operands are "???" and a single
			// output.
			var unknown = symbols.GetPrototypeBlock("Nowhere", _locus);
			Assert.Equal(new[] { "???", "???" }, unknown.Inputs.Select(i => ((InVariable)i.Sequence.Elements[0]).Operand.Expression));
			Assert.Single(unknown.Outputs);

			var sel = symbols.GetPrototypeBlock("SEL", _locus);
			Assert.Equal(new[] { "G", "IN0", "IN1" }, sel.Inputs.Select(i => i.Pin.Name));
			var info = symbols.GetBlockSymbolInformation("MyFb", _locus);
			// The symbol information of a function block reports Instantiation and lists only its
			// visible inputs with their types.
			Assert.Equal(Operator.Instantiation, info.CallType);
			Assert.Equal(new[] { "IN:BOOL", "PV:INT" }, info.Inputs.Select(p => p.Name + ":" + p.Type));
		}

		[Fact]
		public void OperatorImagesAndPinRulesKeepToTheOperatorTable()
		{
			var symbols = (ISymbolInformationService4)LadderServices.SymbolInformation;
			// The first four bytes checked are the start of the PNG file signature, which matches
			// the MIME type; a function block has no operator image.
			var image = symbols.GetBlockImage("ADD", false, _locus);
			Assert.Equal("image/png", image.MimeType);
			Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, image.Content.Take(4));
			Assert.Null(symbols.GetBlockImage("MyFb", false, _locus));

			var add = symbols.GetPrototypeBlock("ADD", _locus);
			Assert.False(symbols.CanRemovePinsForBlock(add, new[] { 0 }));
			Assert.False(symbols.CanRemovePinsForBlock(add, new[] { 5 }));
			// Repeating ADD's first input gives a three-input ADD. Removing index 2, even when
			// listed twice, is allowed, whereas removing 0 or the out-of-range 5 from the
			// two-input ADD is not.
			var addThree = new Block("ADD", Operand.Void, add.Inputs.Concat(add.Inputs.Take(1)).ToArray(), add.Outputs, false, false);
			Assert.True(symbols.CanRemovePinsForBlock(addThree, new[] { 2, 2 }));

			// The name "count" is taken, so the suggestion becomes "count1". The tooltip is built
			// as name : type AT address // comment.
			Assert.Equal("count1", symbols.GetAutoname("count", null, null, _locus));
			Assert.Equal("start : BOOL AT %IX0.0 // starts the motor", symbols.BuildSymbolInfoTooltip("start", _locus));
			Assert.Equal(string.Empty, symbols.GetOperandSymbolInformation("undeclared", _locus).Comment);
		}
	}
}
