/*
 * Exercises the ladder object library through its service entry points. It covers the visitor walk
 * and its traversal results, and conversion between objects, paths and positions. It also covers
 * JSON and PLCopen XML round trips including a hand-written body, the comparer and diff, find and
 * replace, layout with re-layout, find and navigation, and the external service registry. Most
 * tests start from TwoNetworks and check results with DataModelComparer or against fixed paths and
 * strings. PLCopen XML tests load the IDE layer first. The registry test restores LadderServices'
 * static service slots in a finally block, because every later test shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Xml;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Compare;
using PELTELOR.ELREVIA.LadderObject.FindReplace;
using PELTELOR.ELREVIA.LadderEditor;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Visitor;
using PELTELOR.ElreVia.Core.LanguageModel;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.Services
{
	/// <summary>One test a job of the library, through LadderServices and the [TypeGuid] classes.</summary>
	public class LibraryJobsTests
	{
		/// <summary>Records each visited node; Specific on a block keeps the walk out of its pins, Stop on "c" ends it.</summary>
		internal sealed class RecordingVisitor : ILadderVisitor
		{
			/// <summary>
			/// One entry per Visit call, in the order the walk makes them.
			/// </summary>
			public readonly List<string> Visited = new List<string>();

			/// <summary>
			/// Records the node and returns the traversal result, Default unless the caller passes
			/// another.
			/// </summary>
			private Traversal Note(string what, Traversal result = Traversal.Default)
			{
				Visited.Add(what);
				return result;
			}

			public Traversal Visit(LadderDataModel model) => Note("model");
			public Traversal Visit(Network network) => Note("network " + network.Id);
			public Traversal Visit(Sequence seq) => Note("sequence");
			public Traversal Visit(Operand operand) => Note("operand " + operand.Expression);
			/// <summary>
			/// Stop ends the whole walk right after contact c is recorded, so c's operand is never
			/// visited.
			/// </summary>
			public Traversal Visit(Contact contact) => Note("contact", contact.Operand.Expression == "c" ? Traversal.Stop : Traversal.Default);
			public Traversal Visit(Coil coil) => Note("coil");
			/// <summary>
			/// Specific keeps the walk out of the block's children. In n2 it goes from the block
			/// straight to the coil, with no pins and no instance operand.
			/// </summary>
			public Traversal Visit(Block block) => Note("block", Traversal.Specific);
			public Traversal Visit(StructuredTextBlock structuredTextBlock) => Note("st");
			public Traversal Visit(Jump jump) => Note("jump");
			public Traversal Visit(Return ret) => Note("return");
			public Traversal Visit(InVariable inVariable) => Note("invariable");
			public Traversal Visit(OutVariable outVariable) => Note("outvariable");
			public Traversal Visit(ParallelOpen parallelOpen) => Note("open");
			public Traversal Visit(ParallelClosed parallelClosed) => Note("closed");
			public Traversal Visit(Input input) => Note("input");
			public Traversal Visit(Output output) => Note("output");
		}

		[Fact]
		public void TheWalkObeysTraversal()
		{
			var model = TwoNetworks();
			var visitor = new RecordingVisitor();
			// Walks n2 alone, so the record starts at the network, not the model.
			LadderServices.Visitor.AcceptVisitor(visitor, model.Networks[1]);
			Assert.Equal(new[] { "network n2", "sequence", "block", "coil", "operand lamp" }, visitor.Visited);

			visitor = new RecordingVisitor();
			// Depth first through n1: each contact comes before its operand and each branch
			// sequence before its contents. The walk ends at the negated contact c, so the coil
			// and n2 are never reached.
			LadderServices.Visitor.AcceptVisitor(visitor, model);
			Assert.Equal(new[] { "model", "network n1", "sequence", "contact", "operand start", "closed", "sequence", "contact", "operand b", "sequence", "contact" },
				visitor.Visited);
		}

		[Fact]
		public void ObjectsPathsAndPositionsConvertBothWays()
		{
			var model = TwoNetworks();
			var identification = LadderServices.Identification;
			var idModel = identification.CreateIdentificationModel(model);
			// The third element of n1's sequence, the set coil on motor.
			var coil = model.Networks[0].Sequence.Elements[2];

			var path = idModel.GetPath(coil);
			// Paths compare by value, so one built from n1, 0 and 2 equals the one derived from
			// the object.
			Assert.Equal(identification.CreatePath("n1", 0, 2), path);
			// The coil's path at offset 0 goes to a position and back to the same path with offset
			// 0. Parsing the path's text also finds the coil.
			var position = idModel.Convert(path, 0);
			Assert.Same(coil, idModel.GetObject(position));
			Assert.Equal(path, idModel.Convert(position, out var offset));
			Assert.Equal(0, offset);
			Assert.Same(coil, idModel.GetObject(identification.ParsePath(path.ToString())));

			// A position into n2's title keeps the character offset: 3 goes in and 3 comes back.
			var titlePath = idModel.GetPath(model.Networks[1]).WithPart(LadderPathPart.NetworkTitle);
			var titlePosition = idModel.Convert(titlePath, 3);
			Assert.Equal(titlePath, idModel.Convert(titlePosition, out offset));
			Assert.Equal(3, offset);
			Assert.Equal(titlePath, identification.ParsePath(titlePath.ToString()));
		}

		[Fact]
		public void AModelSurvivesJson()
		{
			var model = TwoNetworks();
			// Deserializing gives a separate object graph, which the comparer, with all three
			// flags false, still finds equal.
			var json = LadderServices.Serialization.Serialize(model);
			var copy = LadderServices.Serialization.Deserialize<LadderDataModel>(json);
			Assert.NotSame(model, copy);
			Assert.True(new DataModelComparer().Equals(model, copy, false, false, false));
			Assert.Equal(model.Networks[1].Sequence.ToString(), copy.Networks[1].Sequence.ToString());
		}

		/// <summary>TwoNetworks and two more: an edge contact before a jump to the label of the second, and a return.</summary>
		internal static LadderDataModel FourNetworks()
		{
			// Adds n3, an edge contact jumping to L2 (n2's label), and n4, a negated contact
			// before a return.
			var model = TwoNetworks();
			var rising = new Contact(Op("x", null, new Modifier(false, Edge.Rising, Storage.None)));
			var jump = new Network("n3", "Jump", "to the timer", null, false, new Sequence(rising, new Jump("L2", false)));
			var ret = new Network("n4", "Return", "", null, false, new Sequence(Contact("done", negated: true), new Return(false)));
			return new LadderDataModel(model.Networks.Concat(new[] { jump, ret }).ToArray());
		}

		/// <summary>
		/// Parses the text and returns its root element, the form the PLCopen importer takes.
		/// </summary>
		internal static XmlElement ToElement(string xml)
		{
			var document = new XmlDocument();
			document.LoadXml(xml);
			return document.DocumentElement;
		}

		[Fact]
		public void AModelSurvivesPlcOpenXml()
		{
			AP.Ide.LoadApLayer();
			var model = FourNetworks();
			var text = new StringWriter();
			using (var writer = XmlWriter.Create(text))
				LadderServices.PlcOpenXml.Export(model, writer);
			var ld = ToElement(text.ToString());
			// The export's root must be LD in the TC6 namespace. Re-importing it must give a model
			// equal to the original, with the copy's text as the failure message.
			Assert.Equal("LD", ld.LocalName);
			Assert.Equal("http://www.plcopen.org/xml/tc6_0200", ld.NamespaceURI);

			var copy = LadderServices.PlcOpenXml.Import(ld);
			Assert.True(new DataModelComparer().Equals(model, copy, false, false, false), copy.ToString());
		}

		/// <summary>An LD body as TC6 writes it: rails, a branch of two contacts, a timer whose ET output names its variable, a jump to a label.</summary>
		internal const string HandWrittenLD = @"<LD xmlns='http://www.plcopen.org/xml/tc6_0200' xmlns:xhtml='http://www.w3.org/1999/xhtml'>
  <leftPowerRail localId='1'><position x='10' y='10'/><connectionPointOut formalParameter='none'/></leftPowerRail>
  <comment localId='2' height='20' width='200'><position x='10' y='0'/><content><xhtml:p>Pump</xhtml:p></content></comment>
  <contact localId='3'><position x='40' y='10'/><connectionPointIn><connection refLocalId='1'/></connectionPointIn><connectionPointOut/><variable>level_low</variable></contact>
  <contact localId='4' negated='true'><position x='40' y='40'/><connectionPointIn><connection refLocalId='1'/></connectionPointIn><connectionPointOut/><variable>manual</variable></contact>
  <contact localId='5' edge='falling'><position x='80' y='10'/><connectionPointIn><connection refLocalId='3'/><connection refLocalId='4'/></connectionPointIn><connectionPointOut/><variable>ready</variable></contact>
  <coil localId='6' storage='reset'><position x='120' y='10'/><connectionPointIn><connection refLocalId='5'/></connectionPointIn><connectionPointOut/><variable>pump</variable></coil>
  <comment localId='8' height='20' width='200'><position x='10' y='60'/><content><xhtml:p>Timer</xhtml:p></content></comment>
  <label localId='14' label='T'><position x='10' y='70'/></label>
  <contact localId='9'><position x='40' y='80'/><connectionPointIn><connection refLocalId='1'/></connectionPointIn><connectionPointOut/><variable>start</variable></contact>
  <inVariable localId='10'><position x='40' y='100'/><connectionPointOut/><expression>T#2S</expression></inVariable>
  <block localId='11' typeName='TON' instanceName='t1'><position x='80' y='80'/>
    <inputVariables>
      <variable formalParameter='IN'><connectionPointIn><connection refLocalId='9'/></connectionPointIn></variable>
      <variable formalParameter='PT'><connectionPointIn><connection refLocalId='10'/></connectionPointIn></variable>
    </inputVariables>
    <inOutVariables/>
    <outputVariables>
      <variable formalParameter='Q'><connectionPointOut/></variable>
      <variable formalParameter='ET'><connectionPointOut><expression>et</expression></connectionPointOut></variable>
    </outputVariables>
  </block>
  <coil localId='13'><position x='140' y='80'/><connectionPointIn><connection refLocalId='11' formalParameter='Q'/></connectionPointIn><connectionPointOut/><variable>lamp</variable></coil>
  <contact localId='15'><position x='40' y='140'/><connectionPointIn><connection refLocalId='1'/></connectionPointIn><connectionPointOut/><variable>again</variable></contact>
  <jump localId='16' label='T'><position x='80' y='140'/><connectionPointIn><connection refLocalId='15'/></connectionPointIn></jump>
  <rightPowerRail localId='7'><position x='160' y='10'/><connectionPointIn><connection refLocalId='6'/><connection refLocalId='13'/></connectionPointIn></rightPowerRail>
</LD>";

		[Fact]
		public void AHandWrittenBodyImportsToTheModelItDescribes()
		{
			AP.Ide.LoadApLayer();
			// Comment elements become network comments, and the label T becomes the timer
			// network's label. Contacts 3 and 4 both feed contact 5, so they become a closed
			// parallel of two branches.
			var pump = new Network(null, null, "Pump", null, false, new Sequence(
				new ParallelClosed(new Sequence(Contact("level_low")), new Sequence(Contact("manual", negated: true))),
				new Contact(Op("ready", null, new Modifier(false, Edge.Falling, Storage.None))),
				Coil("pump", Storage.Reset)));
			var timer = new Network(null, null, "Timer", "T", false, new Sequence(
				new Block("TON", Op("t1"), CallType.None, new[] { In("IN", Contact("start")), In("PT", new InVariable(Op("T#2S"))) },
					new[] { Out("Q"), Out("ET", "et") }, false, false),
				Coil("lamp")));
			// The last network, a contact driving the jump to T, has no comment, title or label.
			var again = new Network(null, null, null, null, false, new Sequence(Contact("again"), new Jump("T", false)));

			var imported = LadderServices.PlcOpenXml.Import(ToElement(HandWrittenLD));
			Assert.True(new DataModelComparer().Equals(new LadderDataModel(new[] { pump, timer, again }), imported, false, false, false));
			// A body written in the namespace of PLCopen XML 2.01 imports the same.
			var inV201 = LadderServices.PlcOpenXml.Import(ToElement(HandWrittenLD.Replace("tc6_0200", "tc6_0201")));
			Assert.True(new DataModelComparer().Equals(imported, inV201, false, false, false));
		}

		[Fact]
		public void ComparerAndDiffTellChangesApart()
		{
			var comparer = new DataModelComparer();
			// Two separate builds of the same model compare equal and give no differences.
			Assert.True(comparer.Equals(TwoNetworks(), TwoNetworks(), false, false, false));
			Assert.Empty(LadderServices.Diff.GetDifferences(TwoNetworks(), TwoNetworks()));

			var changedOperand = TwoNetworks(firstContact: "stop");
			Assert.False(comparer.Equals(TwoNetworks(), changedOperand, false, false, false));
			var items = LadderServices.Diff.GetDifferences(TwoNetworks(), changedOperand);
			Assert.NotEmpty(items);
			// Changing the first contact's operand puts the first difference at index 0 on both
			// sides.
			Assert.Equal(0, items[0].LeftIndex);
			Assert.Equal(0, items[0].RightIndex);

			var changedComment = TwoNetworks(comment: "other text");
			Assert.False(comparer.Equals(TwoNetworks(), changedComment, false, false, false));
			// The comparer's second flag and the diff's fourth argument make a changed network
			// comment count as no difference.
			Assert.True(comparer.Equals(TwoNetworks(), changedComment, false, true, false));
			Assert.Empty(LadderServices.Diff.GetDifferences(TwoNetworks(), changedComment, false, true));
		}

		[Fact]
		public void FindsAndReplacesText()
		{
			var model = TwoNetworks();
			var idModel = LadderServices.Identification.CreateIdentificationModel(model);
			var service = new FindReplaceService();
			// Each searchable text comes with its position ids; network comments, block type names
			// and output variables are among them.
			var blocks = service.CollectSearchableTextBlocks(model, idModel);
			var texts = blocks.Select(b => b.Text).ToArray();
			Assert.Contains("Motor on", texts);
			Assert.Contains("TON", texts);
			Assert.Contains("elapsed", texts);

			var start = blocks.Single(b => b.Text == "start");
			// Replacing three characters with "fini" turns "start" into "finirt", so
			// PositionIds[1] marks the text's first character and the length 3 covers "sta".
			var replaced = service.Replace(start.PositionIds[1], 3, "fini", null, idModel, model);
			var contact = (Contact)replaced.Networks[0].Sequence.Elements[0];
			Assert.Equal("finirt", contact.Operand.Expression);
			// The result is a new model, but the untouched network n2 is the same object.
			Assert.Same(model.Networks[1], replaced.Networks[1]);
		}

		[Fact]
		public void LaysOutMeasuredRelaysOutAChangeFindsAndNavigates()
		{
			var model = TwoNetworks();
			var service = new LayoutService();
			using (var bitmap = new Bitmap(10, 10))
			using (var graphics = Graphics.FromImage(bitmap))
			using (var font = new Font(FontFamily.GenericSansSerif, 9f))
			{
				var tms = new TextMeasurementService(graphics, font);
				// First a full layout of the original model; the re-layout of the changed model
				// below also receives that model and its layout.
				var layout = service.GetLayout(model, LadderServices.Identification.CreateIdentificationModel(model), tms, null, new LayoutOptions(), null, "L9", null, true);

				var changed = TwoNetworks(firstContact: "emergency_stop");
				var idModel = LadderServices.Identification.CreateIdentificationModel(changed);
				var relaid = service.GetLayout(changed, idModel, tms, new LayoutOptions(), model, layout, null, "L9");
				var contactPath = idModel.GetPath(changed.Networks[0].Sequence.Elements[0]);
				// Asks for the operand expression text under the changed contact; exactly one
				// static text element must come back, with its position.
				var text = service.Find(relaid, new[] { contactPath.Descend(0).WithPart(LadderPathPart.OperandExpression) }, true, out var positions)
					.OfType<IStaticTextElement>().Single();
				// The longer name still fits on one line. It is at least as wide as its natural
				// measured width and sits below the layout's top.
				Assert.Equal(new[] { "emergency_stop" }, text.Lines);
				tms.FitText("emergency_stop", null, null, null, out _, out var width, out _);
				Assert.True(text.Width >= width);
				Assert.True(positions[text].Y > 0);
				var n2 = new[] { new LadderPath("n2") };
				// The unchanged network is carried over as a laid-out copy.
				var before = service.Find(layout, n2, true, out _).First();
				var after = service.Find(relaid, n2, true, out _).First();
				Assert.NotSame(before, after);
				Assert.Equal(before.Height, after.Height);

				var navigation = new NavigationParams { CurrentPath = contactPath, NavDirection = NavigationDirection.Right, EditorId = "L9" };
				// Moving right from the contact finds nothing at its level and reports the bound.
				// With SwitchToParent the same move lands on n1's next element, the closed branch.
				Assert.Null(service.GetPathOfNextNavigationElement(idModel, navigation, out _, out _, out var boundsReached));
				Assert.True(boundsReached);
				navigation.SwitchToParent = true;
				Assert.Equal(idModel.GetPath(changed.Networks[0].Sequence.Elements[1]),
					service.GetPathOfNextNavigationElement(idModel, navigation, out _, out _, out _));
			}
		}

		/// <summary>
		/// Answers false for every position; the registry test only checks which slot this instance
		/// reaches.
		/// </summary>
		private sealed class Breakpoints : IBreakpointInformationService
		{
			public bool IsBreakpointPosition(ILocus onlineAppLocus, ILocus locus, long positionId) => false;
		}

		private sealed class SymbolInformation : ISymbolInformationService
		{
			public Block GetPrototypeBlock(string blockType, ILocus locus) => null;
			public Operator GetBlockCallType(string blockType, ILocus locus) => Operator.And;
			public IImageContent GetBlockImage(string blockType, bool outCommented, ILocus locus) => null;
			public IBlockSymbolInformation GetBlockSymbolInformation(string blockType, ILocus locus) => null;
			public IOperandSymbolInformation GetOperandSymbolInformation(string operandExpression, ILocus locus) => null;
			public IOperatorInformation GetOperatorInformation(string op) => null;
			public string GetTypeOfItem(string operandExpression, ILadderPath path, IIdentificationModel identModel, ILocus locus) => null;
		}

		private sealed class BuilderFactory : ILanguageModelBuilderFactory
		{
			public ILanguageModelBuilder6 CreateLanguageModelBuilder() => null;
		}

		[Fact]
		public void TheRegistryRoutesEachExternalService()
		{
			// LadderServices keeps these services in static slots shared by all tests, so they are
			// saved here and put back in finally.
			var saved = Tuple.Create(LadderServices.SymbolInformation, LadderServices.BreakpointInformation, LadderServices.LanguageModelBuilderFactory);
			try
			{
				var registry = new LadderObjectExternalServiceRegistry();
				var symbols = new SymbolInformation();
				var breakpoints = new Breakpoints();
				var factory = new BuilderFactory();
				// Each object is routed by the service interface it implements into the matching
				// slot.
				registry.RegisterExternalService(symbols);
				registry.RegisterExternalService(breakpoints);
				registry.RegisterExternalService(factory);
				Assert.Same(symbols, LadderServices.SymbolInformation);
				Assert.Same(breakpoints, LadderServices.BreakpointInformation);
				Assert.Same(factory, LadderServices.LanguageModelBuilderFactory);
				// An object implementing none of the service interfaces is refused with
				// InvalidOperationException.
				Assert.Throws<InvalidOperationException>(() => registry.RegisterExternalService("no service"));
			}
			finally
			{
				LadderServices.SymbolInformation = saved.Item1;
				LadderServices.BreakpointInformation = saved.Item2;
				LadderServices.LanguageModelBuilderFactory = saved.Item3;
			}
		}
	}
}
