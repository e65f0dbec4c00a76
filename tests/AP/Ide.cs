/*
 * Plays the IDE's part around the AP layer: it registers the layer's services, resets and declares
 * the test project, and supplies refactoring operations and cross reference collections with
 * settable properties. Tests call LoadApLayer and DeclareProject first, then build References from
 * Rename, AddVariable or RemoveVariable and hand them to PerformRefactoring under an element's
 * position id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObjectAP.LanguageModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Refactoring;
using PELTELOR.ElreVia.VarDeclObject;

namespace PELTELOR.ELREVIA.Tests.AP
{
	/// <summary>What the IDE does around the AP layer: registering its services, declaring POUs, handing over cross references.</summary>
	internal static class Ide
	{
		/// <summary>
		/// The project handle used for every declaration, Locus and refactoring call in the tests.
		/// </summary>
		public const int Project = 1;

		/// <summary>Registers the AP layer's external services as the IDE does when it loads the layer.</summary>
		public static void LoadApLayer()
		{
			// A new registry is created on each call; the tests check through LadderServices that
			// the registered symbol service is the one they get back.
			var registry = new LadderObjectExternalServiceRegistry();
			registry.RegisterExternalService(new SymbolInformationService());
			registry.RegisterExternalService(new BreakpointInformationService());
			registry.RegisterExternalService(new LanguageModelBuilderFactory());
		}

		/// <summary>Declares the POU being edited (with the variables it uses) and a function block MyFb.</summary>
		public static Locus DeclareProject()
		{
			// Clearing first means each test starts with only PLC_PRG and MyFb declared, plus
			// whatever that test declares itself.
			LanguageModelManager.Instance.Clear();
			var program = new Signature("PLC_PRG", SignatureKind.Program,
				new Variable("start", "BOOL", VarFlag.VarLocal, "starts the motor", "%IX0.0"),
				new Variable("count", "INT", VarFlag.VarLocal));
			LanguageModelManager.Instance.Declare(Project, program);
			LanguageModelManager.Instance.Declare(Project, MyFb);
			// The locus pairs the project handle with PLC_PRG's guid, and every symbol lookup in
			// the tests passes it.
			return new Locus(Project, program.ObjectGuid);
		}

		/// <summary>
		/// hidden carries ATTRIBUTE_HIDE and tmp is only local, so the tests expect pins IN, PV and
		/// Q alone.
		/// </summary>
		public static readonly Signature MyFb = new Signature("MyFb", SignatureKind.FunctionBlock,
			new Variable("IN", "BOOL", VarFlag.VarInput | VarFlag.VarLocal),
			new Variable("PV", "INT", VarFlag.VarInput | VarFlag.VarLocal),
			new Variable("hidden", "INT", VarFlag.VarInput | VarFlag.VarLocal, "", "", CompileAttributes.ATTRIBUTE_HIDE),
			new Variable("Q", "BOOL", VarFlag.VarOutput | VarFlag.VarLocal),
			new Variable("tmp", "INT", VarFlag.VarLocal));

		public sealed class Node : ICrossReferenceNode
		{
			public int PositionOffset { get; set; }
			public int Length { get; set; }
		}

		public sealed class Rename : IRefactoringRenameSignatureOperation
		{
			public string OldName { get; set; }
			public string NewName { get; set; }
			public ISignature Signature { get; set; }
		}

		/// <summary>
		/// The operation is its own variable declaration, so the Scope a test sets is the one the
		/// refactoring reads.
		/// </summary>
		public sealed class AddVariable : IRefactoringAddVariableOperation, IVariableDeclaration
		{
			public string Name { get; set; }
			public VarDeclarationScope Scope { get; set; }
			public IVariableDeclaration VariableDeclaration => this;
			public AddCallParameterMode CallParameterMode { get; set; }
			public string DefaultParameterValue { get; set; }
		}

		public sealed class RemoveVariable : IRefactoringRemoveVariableOperation { }

		/// <summary>The references at one position, each with its operation.</summary>
		public sealed class References : ICrossRefCollection
		{
			/// <summary>
			/// Node does not override Equals, so the indexer finds only the node instances this
			/// collection enumerates.
			/// </summary>
			private readonly Dictionary<ICrossReferenceNode, IRefactoringOperation> _nodes = new Dictionary<ICrossReferenceNode, IRefactoringOperation>();

			/// <summary>
			/// Each collection holds exactly one reference, which is enough for the single-position
			/// dictionaries the tests build.
			/// </summary>
			public References(int offset, int length, IRefactoringOperation operation)
			{
				_nodes.Add(new Node { PositionOffset = offset, Length = length }, operation);
			}

			public IRefactoringOperation this[ICrossReferenceNode node] => _nodes[node];
			public IEnumerator<ICrossReferenceNode> GetEnumerator() => _nodes.Keys.GetEnumerator();
			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}
	}
}
