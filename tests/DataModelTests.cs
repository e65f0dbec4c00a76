/*
 * Checks, one rule per test, how the ladder model's constructors normalise what they are given:
 * trimmed names and expressions, dropped nulls, pins and modifiers they force, and the text each
 * element prints. Each test builds elements directly with the In and Out helpers and compares
 * properties or ToString output, so no editor or service takes part.
 */
using System;
using PELTELOR.ELREVIA.LadderObject;
using Xunit;

namespace PELTELOR.ELREVIA.Tests
{
	/// <summary>The rules that the data model of 001 keeps for every service that reads it.</summary>
	public class DataModelTests
	{
		/// <summary>
		/// The pin name is passed exactly as given, untrimmed, so any trimming seen in the tests is
		/// the model's own; the second argument is left null.
		/// </summary>
		private static Input In(string pin) => new Input(new Pin(pin, Modifier.None), null);

		private static Output Out(string pin) => new Output(new Pin(pin, Modifier.None), null);

		[Fact]
		public void BlockKeepsEnOnlyOnAnEnPinAndEnoOnlyWithEn()
		{
			// The pin " en " still counts as EN, so its blanks and case are ignored; Eno also
			// needs an ENO output and its own flag.
			var withPins = new Block("TON", null, new[] { In(" en "), In("IN") }, new[] { Out("ENO"), Out("Q") }, true, true);
			Assert.True(withPins.En);
			Assert.True(withPins.Eno);

			// With the first flag false, En stays false even on an EN pin, and Eno falls with it
			// although its flag is true.
			var notWanted = new Block("TON", null, new[] { In("EN") }, new[] { Out("ENO") }, false, true);
			Assert.False(notWanted.En);
			Assert.False(notWanted.Eno);

			// EN as the second input does not set En; only the first input is looked at. Eno is
			// false too, and here no output is named ENO either.
			var wrongPins = new Block("TON", null, new[] { In("IN"), In("EN") }, new[] { Out("Q") }, true, true);
			Assert.False(wrongPins.En);
			Assert.False(wrongPins.Eno);
			// Each pin prints after the block type as direction, name and a tail: the inputs end
			// in a dash, the output in nothing.
			Assert.Equal("[TON In:IN:- In:EN:- Out:Q:]", wrongPins.ToString());
		}

		[Fact]
		public void BlockInstanceLosesItsModifierAndTypeIsTrimmed()
		{
			// The instance comes with every modifier part set, so the test can show the block
			// discards them all.
			var instance = new Operand(" fb1 ", "c", new Modifier(true, Edge.Rising, Storage.Set));
			var block = new Block(" TON ", instance, CallType.FunctionBlock, null, null, false, false);
			Assert.Equal("TON", block.BlockType);
			Assert.Same(Modifier.None, block.Instance.Modifier);
			Assert.Equal("fb1", block.Instance.Expression);
			Assert.Equal(CallType.FunctionBlock, block.CallType);
			// In the printed form ^ marks the instance and *fb the function block call type.
			Assert.Equal("[TON ^fb1 *fb]", block.ToString());
			// Without an instance the block still gets one, with an empty expression, so Instance
			// is not null here.
			Assert.Equal(string.Empty, new Block("ADD", null, null, null, false, false).Instance.Expression);
		}

		[Fact]
		public void ArraysOfTheModelDropNullsAndNeverStayNull()
		{
			var a = new Contact(new Operand("a", null, null));
			// The two nulls are left out, leaving one element.
			var sequence = new Sequence(new ILadderElement[] { null, a, null });
			Assert.Equal(new ILadderElement[] { a }, sequence.Elements);
			Assert.Empty(new Sequence(null).Elements);
			Assert.Empty(new LadderDataModel(null).Networks);
			// Sequence.Void is a real branch and is kept; only the null goes, leaving one branch.
			Assert.Single(new ParallelOpen(new[] { null, Sequence.Void }).Branches);
			Assert.Single(new ParallelClosed(new Sequence[] { Sequence.Void, null }).Branches);

			// Without nulls the caller's array is kept as it is.
			var elements = new ILadderElement[] { a };
			// Same, not Equal: when there is no null to drop, no new array is made.
			Assert.Same(elements, new Sequence(elements).Elements);
		}

		[Fact]
		public void OperandCleanKeepsTextAndDropsTheModifier()
		{
			// The expression is trimmed, but the comment keeps its blanks.
			var negated = new Operand(" x ", " note ", Modifier.Negated);
			Assert.Equal("x", negated.Expression);
			Assert.Equal(" note ", negated.Comment);
			Assert.Equal("!x", negated.ToString());

			var clean = Operand.Clean(negated);
			Assert.Equal("x", clean.Expression);
			Assert.Equal(" note ", clean.Comment);
			Assert.Same(Modifier.None, clean.Modifier);
			// Clean on null gives an operand with an empty expression rather than null.
			Assert.Equal(string.Empty, Operand.Clean(null).Expression);
		}

		[Fact]
		public void ModifierAndElementsPrintInLadderSyntax()
		{
			// Negation prints as !, a rising edge as >, Set as +; a falling edge prints as < and
			// Reset as -.
			Assert.Equal("!>+", new Modifier(true, Edge.Rising, Storage.Set).ToString());
			Assert.Equal("<-", new Modifier(false, Edge.Falling, Storage.Reset).ToString());
			var sequence = new Sequence(new ILadderElement[]
			{
				new Contact(new Operand("a", null, Modifier.Negated)),
				new ParallelOpen(new[] { Sequence.Single(new Coil(new Operand("b", null, null))), Sequence.Void }),
				new Jump(" L1 ", true),
			});
			// The contact prints as -|!a|-, the parallel branch as {-(b),-} with its empty branch
			// as a lone dash, and the jump as ->L1 with its label trimmed.
			Assert.Equal("-|!a|-{-(b),-}->L1", sequence.ToString());
			Assert.Throws<ArgumentNullException>(() => Sequence.Single(null));
		}

		[Fact]
		public void StructuredTextBlockPinsAreAlwaysEnAndEno()
		{
			// Pin X is renamed EN, but its negation and its feeding sequence are kept.
			var input = new Input(new Pin("X", Modifier.Negated), Sequence.Void);
			var block = new StructuredTextBlock(null, input, new Output(new Pin("Y", Modifier.None), null));
			Assert.Equal(string.Empty, block.Code);
			Assert.Equal("EN", block.Input.Pin.Name);
			Assert.True(block.Input.Pin.Modifier.Negation);
			Assert.Same(input.Sequence, block.Input.Sequence);
			Assert.Equal("ENO", block.Output.Pin.Name);
			// A null input still yields an EN pin.
			Assert.Equal("EN", new StructuredTextBlock("a:=1;", null, null).Input.Pin.Name);
			// The code is quoted with ' and escaped in IEC string form: the newline becomes $n and
			// each quote $'.
			Assert.Equal("[['a$n$'b$'' In:EN:- Out:ENO:]]", new StructuredTextBlock("a\n'b'", null, null).ToString());
		}
	}
}
