using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.Tests.AP;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.Services
{
	/// <summary>The language model through the builder the IDE hands in, and the errors a broken network reports.</summary>
	public class LanguageModelTests
	{
		/// <summary>
		/// The layer is loaded before the builder is requested. The owner name PLC_PRG is the one
		/// that the implicit variable names matched below contain.
		/// </summary>
		private static LanguageModelServiceParams Parameters(OwnerObjectType ownerType = OwnerObjectType.Default)
		{
			Ide.LoadApLayer();
			return new LanguageModelServiceParams
			{
				Builder = LadderServices.LanguageModelBuilderFactory.CreateLanguageModelBuilder(),
				OwnerObjectName = "PLC_PRG",
				OwnerObjectType = ownerType,
				Locus = Ide.DeclareProject(),
			};
		}

		/// <summary>The ST lines of a statement, without the position pragmas the builder is given.</summary>
		private static string[] Lines(object statement) => Regex.Replace(statement.ToString(), @"\{p \d+\}", "").Split('\n');

		/// <summary>
		/// A rising-edge contact: the implementation calls an R_TRIG on its operand and uses that
		/// instance's Q where the contact stood.
		/// </summary>
		private static Contact Edge(string expression) => new Contact(Op(expression, null, new Modifier(false, LadderObject.Edge.Rising, Storage.None)));

		/// <summary>Contacts in series and parallel, negated and edge contacts, set and reset coils, a function block, a jump to a label, a return and an ST block.</summary>
		private static LadderDataModel SixNetworks()
		{
			// MyFb is called as instance fb1, with contact go on IN and the constant 5 on PV; its
			// Q drives n3's reset coil.
			var fb = new Block("MyFb", Op("fb1"), CallType.FunctionBlock, new[] { In("IN", Contact("go")), In("PV", new InVariable(Op("5"))) }, new[] { Out("Q") }, false, false);
			return new LadderDataModel(new[]
			{
				new Network("n1", null, null, null, false, new Sequence(Contact("a"), Contact("c", negated: true), Coil("b"))),
				new Network("n2", null, null, null, false, new Sequence(new ParallelClosed(new Sequence(Contact("x")), new Sequence(Edge("y"))), Coil("s", Storage.Set))),
				new Network("n3", null, null, "L3", false, new Sequence(fb, Coil("r", Storage.Reset))),
				new Network("n4", null, null, null, false, new Sequence(Contact("j"), new Jump("L3", false))),
				new Network("n5", null, null, null, false, new Sequence(Contact("done"), new Return(false))),
				new Network("n6", null, null, null, false, new Sequence(Contact("e"), new StructuredTextBlock("y := y + 1;", In("EN"), Out("ENO")), Coil("f"))),
			});
		}

		/// <summary>
		/// Each call makes a new service and a new identification model from the model passed in.
		/// </summary>
		private static ILadderLanguageModel Generate(LadderDataModel model, OwnerObjectType ownerType = OwnerObjectType.Default)
			=> new LanguageModelService().GetLanguageModel(model, LadderServices.Identification.CreateIdentificationModel(model), Parameters(ownerType));

		[Fact]
		public void TheImplementationSaysWhatTheLadderMeans()
		{
			var lines = Lines(Generate(SixNetworks()).Implementation);
			// Series contacts join with AND, a negated contact adds NOT, and a plain coil becomes
			// an assignment.
			Assert.Contains("b := a AND NOT c;", lines);
			// Implicit names end in a number the test does not fix, so each is read from its
			// defining line with a regex and then searched for in the lines that use it.
			var trigger = Regex.Match(string.Join("\n", lines), @"(__PLC_PRG__RT\d+)\(CLK := y\);").Groups[1].Value;
			// The parallel branch ORs x with the trigger's Q, and the set coil writes with S=.
			Assert.Contains($"s S= x OR {trigger}.Q;", lines);
			Assert.Contains("L3:", lines);
			// The block's Q goes into an implicit variable, which the reset coil writes with R=.
			var q = Regex.Match(string.Join("\n", lines), @"fb1\(IN := go, PV := 5, Q => (__PLC_PRG__ImpVar\d+)\);").Groups[1].Value;
			Assert.Contains($"r R= {q};", lines);
			// A jump or a return after a contact becomes an IF on that contact.
			Assert.Contains("IF j THEN JMP L3; END_IF;", lines);
			Assert.Contains("IF done THEN RETURN; END_IF;", lines);
			// The ST block runs under an EN/ENO variable set from contact e. Its body is indented
			// inside the IF, and coil f takes the same variable.
			var enEno = Regex.Match(string.Join("\n", lines), @"(__PLC_PRG__ENENO\d+) := e;").Groups[1].Value;
			Assert.Contains($"IF {enEno} THEN", lines);
			Assert.Contains("\ty := y + 1;", lines);
			Assert.Contains($"f := {enEno};", lines);
		}

		/// <summary>
		/// One VAR block must declare exactly one R_TRIG for the one edge contact and one BOOL for
		/// the one ST block. Asking for the declaration alone must give the same lines.
		/// </summary>
		[Fact]
		public void TheDeclarationDeclaresTheImplicitVariables()
		{
			var model = SixNetworks();
			var lines = Lines(Generate(model).Declaration);
			Assert.Equal("VAR", lines.First());
			Assert.Equal("END_VAR", lines.Last());
			Assert.Single(lines, line => Regex.IsMatch(line, @"^\t__PLC_PRG__RT\d+ : R_TRIG;$"));
			Assert.Single(lines, line => Regex.IsMatch(line, @"^\t__PLC_PRG__ENENO\d+ : BOOL;$"));
			var declaration = new LanguageModelService().GetDeclarationLanguageModel(model, LadderServices.Identification.CreateIdentificationModel(model), Parameters());
			Assert.Equal(lines, Lines(declaration));
		}

		/// <summary>
		/// Each path maps to the expression shown there. A contact shows the power flow after it,
		/// so n1/0/1, the negated c, shows "a AND NOT c". A coil shows its own variable, and the
		/// block's input pins show what feeds them.
		/// </summary>
		[Fact]
		public void MonitoringGivesTheExpressionOfEachContactCoilAndPin()
		{
			var model = SixNetworks();
			var identification = LadderServices.Identification.CreateIdentificationModel(model);
			var service = new MonitoringExpressionService();
			var parameters = service.CreateMonitoringServiceParams(Parameters().Locus, LanguageModelParams.VirtualPathResolutionGenerateInitializationExpression, "PLC_PRG");
			var first = service.GetExpressions(model.Networks[0], identification, parameters).ToDictionary(kv => kv.Key.ToString(), kv => kv.Value.ToString());
			Assert.Equal("a", first["n1/0/0"]);
			Assert.Equal("a AND NOT c", first["n1/0/1"]);
			Assert.Equal("b", first["n1/0/2"]);
			var block = service.GetExpressions(model.Networks[2], identification, parameters).ToDictionary(kv => kv.Key.ToString(), kv => kv.Value.ToString());
			Assert.Equal("go", block["n3/0/0/1"]);
			Assert.Equal("5", block["n3/0/0/2"]);
			Assert.Equal("r", block["n3/0/1"]);
		}

		/// <summary>
		/// Expected messages come from the library's own resources, so the assertions follow any
		/// change of wording.
		/// </summary>
		private static readonly ResourceManager Texts = new ResourceManager("PELTELOR.ELREVIA.LadderObject.Resource", typeof(LadderServices).Assembly);

		private static string Reported(ILadderElement[] elements, OwnerObjectType ownerType = OwnerObjectType.Default)
			=> string.Join("\n", Lines(Generate(new LadderDataModel(new[] { new Network("n1", null, null, null, false, new Sequence(elements)) }), ownerType).Implementation));

		private static void AssertReports(string key, params ILadderElement[] elements) => AssertReportsText(Texts.GetString(key), OwnerObjectType.Default, elements);

		/// <summary>
		/// Apostrophes become $' because the message appears inside a quoted ST string. A missing
		/// resource key fails on NotNull instead of searching for null.
		/// </summary>
		private static void AssertReportsText(string text, OwnerObjectType ownerType, params ILadderElement[] elements)
		{
			Assert.NotNull(text);
			Assert.Contains("'" + text.Replace("'", "$'") + "'", Reported(elements, ownerType));
		}

		/// <summary>
		/// Instance f of MyFb, with inputs and outputs chosen per error case.
		/// </summary>
		private static Block MyFb(Input[] inputs, params Output[] outputs) => new Block("MyFb", Op("f"), CallType.FunctionBlock, inputs, outputs, false, false);

		/// <summary>
		/// An output pin carrying a modifier; with no variable name it gets no output variable.
		/// </summary>
		private static Output Pin(string name, Modifier modifier, string variable = null) => new Output(new Pin(name, modifier), variable == null ? null : new OutVariable(Op(variable)));

		/// <summary>
		/// Each line builds one small network and expects the message named by its key. The last
		/// three cases use formatted messages or a function owner.
		/// </summary>
		[Fact]
		public void ANetworkThatBreaksARuleReportsItsError()
		{
			// These modifiers go onto elements that do not accept them, such as a set contact or a
			// rising coil.
			var set = new Modifier(false, LadderObject.Edge.None, Storage.Set);
			var rising = new Modifier(false, LadderObject.Edge.Rising, Storage.None);
			var branch = new Sequence(Contact("b"));
			AssertReports("LM_Error_StorageNAContacts", new Contact(Op("a", null, set)), Coil("q"));
			AssertReports("LM_Error_EdgeDetectionNACoils", Contact("a"), new Coil(Op("q", null, rising)));
			// The misplaced-element cases put a coil after a coil or a contact after a coil. The
			// closed-parallel cases put the element in one branch of a ParallelClosed beside the
			// plain branch b.
			AssertReports("LM_Error_CoilUnexpected", Contact("a"), Coil("q"), Coil("r"));
			AssertReports("LM_Error_ContactUnexpected", Coil("q"), Contact("a"));
			AssertReports("LM_Error_CoilInClosedParallel", Contact("a"), new ParallelClosed(new Sequence(Coil("q")), branch), Coil("r"));
			AssertReports("LM_Error_CoilInBlockInput", MyFb(new[] { In("IN", Contact("a"), Coil("q")), In("PV", new InVariable(Op("1"))) }, Out("Q")), Coil("r"));
			AssertReports("LM_Error_JumpUnexpected", Contact("a"), new Jump("L", false), Coil("r"));
			AssertReports("LM_Error_JumpInClosedParallel", Contact("a"), new ParallelClosed(new Sequence(new Jump("L", false)), branch), Coil("r"));
			AssertReports("LM_Error_ReturnUnexpected", Contact("a"), new Return(false), Coil("r"));
			AssertReports("LM_Error_ReturnInClosedParallel", Contact("a"), new ParallelClosed(new Sequence(new Return(false)), branch), Coil("r"));
			// An input variable after a contact, or inside a branch of an open parallel, is
			// reported.
			AssertReports("LM_Error_InVarMustBeFirst", Contact("a"), new InVariable(Op("x")), Coil("r"));
			AssertReports("LM_Error_InVarInBranch", new ParallelOpen(new Sequence(new InVariable(Op("x")), Coil("r")), new Sequence(Contact("b"), Coil("s"))));
			AssertReports("LM_Error_StorageNAInVars", new InVariable(Op("x", null, set)), new OutVariable(Op("r")));
			AssertReports("LM_Error_EdgeDetectionNAOutVars", Contact("a"), new OutVariable(Op("r", null, rising)));
			AssertReports("LM_Error_OutVarUnexpected", Contact("a"), new OutVariable(Op("r")), Coil("q"));
			AssertReports("LM_Error_OutVarInClosedParallel", Contact("a"), new ParallelClosed(new Sequence(new OutVariable(Op("x"))), branch), Coil("r"));
			AssertReports("LM_Error_BranchUnexpected", Coil("q"), new ParallelClosed(new Sequence(Contact("a")), branch), Coil("r"));
			AssertReports("LM_Error_StorageNABlockInputs", MyFb(new[] { new Input(new Pin("IN", set), new Sequence(Contact("a"))), In("PV", new InVariable(Op("1"))) }, Out("Q")), Coil("r"));
			AssertReports("LM_Error_StorageNABlockMainOutput", Contact("a"), MyFb(new[] { In("IN"), In("PV", new InVariable(Op("1"))) }, Pin("Q", set)), Coil("r"));
			AssertReports("LM_Error_EdgeDetectionNABlockOutput", Contact("a"), MyFb(new[] { In("IN"), In("PV", new InVariable(Op("1"))) }, Pin("Q", rising)), Coil("r"));
			AssertReports("LM_Error_StorageDifferent", Contact("a"), MyFb(new[] { In("IN"), In("PV", new InVariable(Op("1"))) }, Out("Q"),
				new Output(new Pin("CV", set), new OutVariable(Op("x", null, new Modifier(false, LadderObject.Edge.None, Storage.Reset))))), Coil("r"));
			AssertReports("LM_Error_InconsistentMultipleOutputs", Contact("a"), MyFb(new[] { In("IN"), In("PV", new InVariable(Op("1"))) }, Out("Q"), Out("CV")));
			// ADD is an operator call, CallType.None, yet here it is given an instance name f.
			AssertReports("LM_Error_UnexpectedInstance", new InVariable(Op("1")), new Block("ADD", Op("f"), CallType.None, new[] { In(""), In("", new InVariable(Op("2"))) }, new[] { Out("") }, false, false), new OutVariable(Op("r")));
			// Two contacts driving nothing produce the warning key, not an error key.
			AssertReports("LM_Warning_PartOfExressionHasNoEffect", Contact("a"), Contact("b"));
			// Arguments are the operator name, the count given and the limit: ADD with 1 input
			// where 2 are needed, and below it 2 outputs where 1 is allowed.
			AssertReportsText(string.Format(Texts.GetString("LM_Error_TooFewOperatorInputs"), "ADD", 1, 2), OwnerObjectType.Default,
				new InVariable(Op("1")), new Block("ADD", null, CallType.None, new[] { In("") }, new[] { Out("") }, false, false), new OutVariable(Op("r")));
			AssertReportsText(string.Format(Texts.GetString("LM_Error_TooManyOperatorOutputs"), "ADD", 2, 1), OwnerObjectType.Default,
				new InVariable(Op("1")), new Block("ADD", null, CallType.None, new[] { In(""), In("", new InVariable(Op("2"))) }, new[] { Out(""), Out("", "z") }, false, false), new OutVariable(Op("r")));
			// An edge contact is reported only under a function owner, so this case passes
			// POUFunction.
			AssertReportsText(Texts.GetString("LM_Error_TriggerInFunction"), OwnerObjectType.POUFunction, Edge("a"), Coil("r"));
		}
	}
}
