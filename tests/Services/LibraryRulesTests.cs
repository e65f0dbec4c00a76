/*
 * Checks the edge cases of the ladder services reached through LadderServices: path parsing and
 * navigation, identification limited to chosen networks, the visitor, JSON round trips, model
 * comparison, find and replace, and PLCopen XML import. Each test builds a small model, either
 * from the shared Models helpers or from LibraryJobsTests. It then asserts both the normal result
 * and the exception or null that bad input gives.
 */
using System;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Compare;
using PELTELOR.ELREVIA.LadderObject.FindReplace;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Visitor;
using Xunit;
using static PELTELOR.ELREVIA.Tests.Models;

namespace PELTELOR.ELREVIA.Tests.Services
{
	/// <summary>The rules and error paths that visiting, identification, JSON, PLCopen import, compare and find rest on.</summary>
	public class LibraryRulesTests
	{
		private static readonly IIdentificationService Identification = LadderServices.Identification;

		[Fact]
		public void PathsParseTheirTextAndRefuseBadForms()
		{
			// The text form is a network id, then slash-separated element indices, then an
			// optional part after '#'. Here that is network n1, indices 0 and 2, and part
			// OperandExpression.
			var path = Identification.ParsePath("n1/0/2#OperandExpression");
			Assert.Equal("n1", path.NetworkId);
			Assert.Equal(new ushort[] { 0, 2 }, path.ElementPath);
			Assert.Equal(LadderPathPart.OperandExpression, path.Part);
			Assert.Equal(Identification.CreatePath("n1", 0, 2), path.WithoutPart());
			Assert.True(path.IsDescendantOf(Identification.CreatePath("n1", 0)));
			// The empty text parses to the root path, which every network path descends from and
			// which has no parent.
			Assert.True(Identification.CreatePath("n1").IsDescendantOf(Identification.ParsePath("")));
			Assert.Equal(Identification.CreatePath("n1", 0), path.WithoutPart().GetParent());
			Assert.Null(Identification.ParsePath("").GetParent());

			// These forms are refused: a non-numeric index, an unknown part name, and an empty
			// network id before the first slash.
			Assert.Throws<ArgumentException>(() => Identification.ParsePath("n1/x"));
			Assert.Throws<ArgumentException>(() => Identification.ParsePath("n1/0#NoSuchPart"));
			Assert.Throws<ArgumentException>(() => Identification.ParsePath("/1"));
			// A path that already has a part can't take another part or descend further, and the
			// root can't descend to an index.
			Assert.Throws<InvalidOperationException>(() => path.WithPart(LadderPathPart.OperandComment));
			Assert.Throws<InvalidOperationException>(() => path.Descend(1));
			Assert.Throws<InvalidOperationException>(() => Identification.ParsePath("").Descend(0));
		}

		[Fact]
		public void IdentificationKeepsToTheWhitelistAndTwelveBitOffsets()
		{
			var model = TwoNetworks();
			// Only the second network is passed as the whitelist, so elements of the first network
			// get no path.
			var idModel = Identification.CreateIdentificationModel(model, new[] { model.Networks[1] });
			Assert.Null(idModel.GetPath(model.Networks[0].Sequence.Elements[0]));
			var lamp = model.Networks[1].Sequence.Elements[1];
			var path = idModel.GetPath(lamp);
			Assert.Equal(Identification.CreatePath("n2", 0, 1), path);

			// 4096 is one past the largest twelve-bit offset, 4095, so the conversion is refused.
			Assert.Throws<ArgumentException>(() => idModel.Convert(path, 4096));
			// An unknown position id converts to null with offset 0, and it finds no object
			// either.
			Assert.Null(idModel.Convert(12345L, out var offset));
			Assert.Equal(0, offset);
			Assert.Null(idModel.GetObject(12345L));
		}

		[Fact]
		public void TheVisitorRefusesAnUnknownElementType()
		{
			// ForeignElement implements ILadderElement but is none of the model's own element
			// types, so the visitor throws instead of skipping it.
			Assert.Throws<InvalidOperationException>(() =>
				LadderServices.Visitor.AcceptVisitor(new LibraryJobsTests.RecordingVisitor(), new ForeignElement()));
		}

		private sealed class ForeignElement : ILadderElement { }

		[Fact]
		public void JsonKeepsModifiersCallTypesAndEmptyOutputs()
		{
			// The output pin's modifier combines negation, rising edge and reset storage, and its
			// output variable is null, so the round trip must keep both.
			var block = new Block("CTU", Op("c1"), CallType.FunctionBlock, new[] { In("CU", Contact("pulse")) },
				new[] { new Output(new Pin("Q", new Modifier(true, Edge.Rising, Storage.Reset)), null) }, false, false);
			var model = new LadderDataModel(new[] { new Network("n", "", "", "", true, new Sequence(block, new Jump("L2", true), new Return(true))) });
			var copy = LadderServices.Serialization.Deserialize<LadderDataModel>(LadderServices.Serialization.Serialize(model));
			var copied = (Block)copy.Networks[0].Sequence.Elements[0];
			Assert.Equal(CallType.FunctionBlock, copied.CallType);
			// The modifier prints as '!' for negation, '>' for rising and '-' for reset. These are
			// the same signs the sequence notation uses on contacts and coils.
			Assert.Equal("!>-", copied.Outputs[0].Pin.Modifier.ToString());
			Assert.Null(copied.Outputs[0].OutVariable);
			Assert.True(copy.Networks[0].OutCommented);
			Assert.True(((Jump)copy.Networks[0].Sequence.Elements[1]).Negation);
			Assert.True(((Return)copy.Networks[0].Sequence.Elements[2]).Negation);
			// Malformed text throws; the test accepts any exception type.
			Assert.ThrowsAny<Exception>(() => LadderServices.Serialization.Deserialize<LadderDataModel>("{ not json"));
		}

		[Fact]
		public void TheComparerIgnoresWhitespaceOnlyWhenAsked()
		{
			// The two models differ only in the spaces around the network title.
			var spaced = new LadderDataModel(new[] { new Network("n1", " Start ", "Motor on", null, false, TwoNetworks().Networks[0].Sequence) });
			var plain = new LadderDataModel(new[] { new Network("n1", "Start", "Motor on", null, false, TwoNetworks().Networks[0].Sequence) });
			var comparer = new DataModelComparer();
			// The first flag decides whether whitespace is ignored. With it false, the spaced
			// title counts as a difference.
			Assert.False(comparer.Equals(spaced, plain, false, false, false));
			Assert.True(comparer.Equals(spaced, plain, true, false, false));
			// Even with the first two flags set, plain and TwoNetworks() compare unequal.
			Assert.False(comparer.Equals(plain, TwoNetworks(), true, true, false));
		}

		[Fact]
		public void FindCollectsOneElementAndCutsLongTexts()
		{
			// The 5000 characters exceed the 4096 that the searchable text is cut to.
			var code = new string('x', 5000);
			var model = new LadderDataModel(new[] { new Network("n1", "", "", "", false, new Sequence(new StructuredTextBlock(code, null, null), Coil("q"))) });
			var idModel = Identification.CreateIdentificationModel(model);
			var service = new FindReplaceService();
			Assert.Equal(4096, service.CollectSearchableTextBlocks(model, idModel).Single(b => b.Text.StartsWith("x")).Text.Length);

			var coil = (Coil)model.Networks[0].Sequence.Elements[1];
			// A position id for the coil's operand gives just its text "q", while the coil itself
			// yields no text block.
			Assert.Equal(new[] { "q" }, service.CollectSearchableTextBlocks(idModel.GetPositionId(coil.Operand), idModel).Select(b => b.Text));
			Assert.Empty(service.CollectSearchableTextBlocks(idModel.GetPositionId(coil), idModel));
			// An unknown position id leaves the very same model instance in place.
			Assert.Same(model, service.Replace(98765L, 1, "y", null, idModel, model));
		}

		/// <summary>
		/// A left power rail with localId 1, which the contacts below can connect to.
		/// </summary>
		private const string Rail = "<leftPowerRail localId='1'><position x='0' y='0'/><connectionPointOut/></leftPowerRail>";

		private static LadderDataModel ImportBody(string items)
			=> LadderServices.PlcOpenXml.Import(LibraryJobsTests.ToElement("<LD xmlns='http://www.plcopen.org/xml/tc6_0200'>" + items + "</LD>"));

		private static string ContactOn(int localId, int refLocalId)
			=> $"<contact localId='{localId}'><position x='0' y='0'/><connectionPointIn><connection refLocalId='{refLocalId}'/></connectionPointIn><connectionPointOut/><variable>a</variable></contact>";

		[Fact]
		public void PlcOpenImportRefusesUnknownKindsBrokenConnectionsAndOtherBodies()
		{
			// Loaded before any import, as State in ModificationJobsTests also does.
			AP.Ide.LoadApLayer();
			var connector = "<connector localId='3' name='c'><position x='0' y='0'/><connectionPointIn><connection refLocalId='2'/></connectionPointIn></connector>";
			// Contact 2 connects correctly to the rail, so the NotSupportedException comes from
			// the connector element.
			Assert.Throws<NotSupportedException>(() => ImportBody(Rail + ContactOn(2, 1) + connector));
			// This contact refers to localId 9, which nothing declares, and the message names the
			// bad reference.
			Assert.Contains("refLocalId=9", Assert.Throws<InvalidOperationException>(() => ImportBody(Rail + ContactOn(2, 9))).Message);
			// This contact reuses the rail's localId 1, and the message names the repeated id.
			Assert.Contains("localId=1", Assert.Throws<InvalidOperationException>(() => ImportBody(Rail + ContactOn(1, 1))).Message);
			// An FBD body, not an LD body, is refused.
			Assert.Throws<InvalidOperationException>(() => LadderServices.PlcOpenXml.Import(LibraryJobsTests.ToElement("<FBD xmlns='http://www.plcopen.org/xml/tc6_0200'/>")));
			// A rail with nothing attached gives a model with no networks.
			Assert.Empty(ImportBody(Rail).Networks);
		}
	}
}
