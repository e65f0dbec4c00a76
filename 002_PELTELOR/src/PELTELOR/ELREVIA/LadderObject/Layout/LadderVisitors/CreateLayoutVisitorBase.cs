/*
 * Builds a tree of layout elements from a ladder model by walking it as a visitor. Each Visit
 * method asks the visitor service to visit child elements, reads the child's built element from
 * _lastBuiltElement, feeds it into the matching layout builder, and stores that builder's output
 * back into _lastBuiltElement for the parent to pick up. Flags for in/out variables, block
 * instances, block outputs and parallel branches, plus saved-and-restored state on sequence kinds,
 * complex block inputs and local power rails, decide how operands, power rails and terminators are
 * laid out. When an online application locus is given, the layout also carries monitoring
 * placeholders, breakpoints and line monitoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;
using PELTELOR.ELREVIA.LadderObject.Diff;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Layout.Builder;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using static PELTELOR.ELREVIA.LadderObject.Layout.Builder.LayoutHelper;
using static PELTELOR.ELREVIA.LadderObject.Util.LadderElementExtensions;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LadderVisitors
{
	// See also here:
	// https://stackoverflow.com/questions/2454606/should-i-worry-about-complex-code-metrics-with-visitors
	[System.Diagnostics.CodeAnalysis.SuppressMessage(
		"Major Code Smell",
		"S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)",
		Justification = "The visitor pattern needs to be an exception to the rule to work.")]
	public abstract class CreateLayoutVisitorBase : ILadderVisitor
	{
		/// <summary>
		/// Layout settings handed to most builders; Jump, Return, power rail and terminator
		/// builders are created without them.
		/// </summary>
		protected readonly LayoutOptions _options;
		/// <summary>
		/// Resolves model objects to ladder paths and back. GetPathOrThrow and
		/// CheckCanSetBreakpointAtPosition throw if it is null.
		/// </summary>
		private readonly IIdentificationModel _identModel;
		/// <summary>
		/// Dispatches a child element back to this visitor; every nested visit goes through it,
		/// except the block instance visit.
		/// </summary>
		protected readonly ILadderVisitorService _lvs;
		/// <summary>
		/// Modification source for networks; when null, GetMod reports Modification.None for every
		/// network.
		/// </summary>
		protected IMods _mods;

		/// <summary>
		/// The only hand-off between nested visits. Every Visit overwrites it, so a caller must
		/// read it right after AcceptVisitor returns and before visiting anything else.
		/// </summary>
		protected LayoutElementBase _lastBuiltElement;
		/// <summary>
		/// Locus used for operand symbol lookups and, together with _onlineAppLocus, for breakpoint
		/// position checks.
		/// </summary>
		protected ILocus _locus;
		/// <summary>
		/// Set only while an OutVariable's operand is visited, so the operand gets a left
		/// connection.
		/// </summary>
		protected bool _visitingOutVar;
		/// <summary>
		/// Set only while an InVariable's operand is visited, so the operand gets a right
		/// connection and line monitoring.
		/// </summary>
		protected bool _visitingInVar;
		/// <summary>
		/// Set while a block's instance operand is built, which suppresses its monitoring value.
		/// </summary>
		protected bool _visitingBlockInstance;
		/// <summary>
		/// Set while a block output variable is visited, which suppresses the up-down stack on that
		/// variable.
		/// </summary>
		protected bool _visitingBlockOutput;
		/// <summary>
		/// True while any parallel branch is visited; Visit(Sequence) uses it to ask for a
		/// terminator on an empty branch.
		/// </summary>
		protected bool _visitingParalellBranch; // Special handling for parallels.
		/// <summary>
		/// Fixed in the constructor: true exactly when an online application locus was supplied.
		/// </summary>
		protected bool _buildOnlineLayout;

		/// <summary>
		/// Complex block input state. General stays set across nested block-input sequences, while
		/// MostRecent is cleared for each newly visited block. Both are restored when the block's
		/// inputs are done.
		/// </summary>
		protected bool _firstComplexBlockInputFoundGeneral;
		protected bool _firstComplexBlockInputFoundMostRecent;
		/// <summary>
		/// Kind of the sequence being visited. Visit(Sequence) saves the outer kind and restores it
		/// after building, so the value always refers to the innermost open sequence.
		/// </summary>
		protected KindOfSequence _lastVisitedSequenceKind;
		/// <summary>
		/// Records whether the current sequence already got its leading power rail or terminator,
		/// or whether its first element supplies one.
		/// </summary>
		protected bool _sequenceLocalPowerrailAlreadyHandled;
		/// <summary>
		/// Online application locus; null means an offline layout.
		/// </summary>
		protected ILocus _onlineAppLocus;

		/// <summary>
		/// Text shown where a live value will appear in the online layout.
		/// </summary>
		private const string monitoringPlaceholder = "#####";

		/// <summary>
		/// Entry point supplied by subclasses. They are also responsible for setting _pathNavDict
		/// before elements are built.
		/// </summary>
		public abstract Traversal Visit(LadderDataModel model);

		protected CreateLayoutVisitorBase(LayoutOptions options, IIdentificationModel identModel,
			ILadderVisitorService lvs, IMods mods, ILocus locus, ILocus onlineAppLocus)
		{
			_options = options;
			_identModel = identModel;
			_lvs = lvs;
			_mods = mods;
			_locus = locus;
			_onlineAppLocus = onlineAppLocus;
			// Online mode depends only on this locus, so a caller switches layouts by passing or
			// omitting it.
			_buildOnlineLayout = _onlineAppLocus != null;
		}

		// Results
		public ILayoutElementBase Result { get; protected set; }
		/// <summary>
		/// Shared map from ladder paths to navigation items. Every builder gets this same reference
		/// just before Build, so a null value is passed on as is.
		/// </summary>
		internal Dictionary<ILadderPath, ModelNavigation.PathNavigationItem> _pathNavDict; // Init/Reset values in imheriting visitors

		#region Element visitors

		/// <summary>
		/// Visits the network's sequence first, so that _lastBuiltElement holds the finished
		/// sequence when the network builder's setup lambda adds it as the single prebuilt
		/// sequence.
		/// </summary>
		public Traversal Visit(Network network)
		{
			_lvs.AcceptVisitor(this, network.Sequence);
			var networkMod = this.GetMod(network);
			var networkPath = GetPathOrThrow(network);
			NetworkLayoutBuilder builder = new NetworkLayoutBuilder(_options, networkPath)
				.Setup(nw => nw
					.WithTitle(network.Title)
					.WithComment(network.Comment)
					.WithLabel(network.Label)
					.OutCommentedIf(network.OutCommented)
					.WithSequence(seq => seq.AddPrebuiltElement(_lastBuiltElement))
					.WithBrekpointsIf(_buildOnlineLayout)
					.WithModification(networkMod));

			// Must be assigned before Build, like every other builder in this class.
			builder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = builder.Build();
			return Traversal.Specific;
		}

		/// <summary>
		/// Lays out a sequence left to right. The first element may trigger a leading power rail or
		/// terminator, each element is visited and appended, and an empty sequence of a known kind
		/// gets a single rail element. Kind and rail flag are restored at the end, so nested
		/// sequences do not leak state to their parent.
		/// </summary>
		public Traversal Visit(Sequence seq)
		{
			var sequencePath = GetPathOrThrow(seq);
			SequenceLayoutBuilder seqeunceBuilder = new SequenceLayoutBuilder(_options, sequencePath);

			bool sequenceContainedSink = false;
			KindOfSequence oldSequenceKind = this._lastVisitedSequenceKind;
			// The new kind is set before the children are visited, so nested blocks and sequences
			// see this sequence as their outer one.
			this._lastVisitedSequenceKind = seq.GetKind(_identModel);
			// Captured before the loop. HandleFirstSequenceElement can change the field, and the
			// value restored at the end must be the one from the parent's context.
			bool oldSequenceLocalPowerrailAlreadyHandled = _sequenceLocalPowerrailAlreadyHandled;
			foreach (var elem in seq.Elements)
			{
				if (elem == seq.Elements.First())
				{
					// Snapshot of the shared state at the moment the first element is reached,
					// before any child visit changes it.
					SequenceCheckParameters scParams = new SequenceCheckParameters()
					{
						OldSequenceLocalPowerrailAlreadyHandled = oldSequenceLocalPowerrailAlreadyHandled,
						FirstComplexBlockInputFoundGeneral = this._firstComplexBlockInputFoundGeneral,
						FirstComplexBlockInputFoundMostRecent = this._firstComplexBlockInputFoundMostRecent,
						SequenceLength = seq.Elements.Length,
						LastVisitedSequenceKind = this._lastVisitedSequenceKind,
						OldSequenceKind = oldSequenceKind
					};
					// Both arguments are passed by ref: the helper may set the rail flag and
					// replace the builder with one that already holds a power rail or terminator.
					HandleFirstSequenceElement(elem, scParams, sequencePath,
						ref _sequenceLocalPowerrailAlreadyHandled, ref seqeunceBuilder);
				}
				_lvs.AcceptVisitor(this, elem);
				// Reassigned on every element, so after the loop it reflects only the last
				// element. For example, a contact followed by a branch whose built element has
				// BranchWithSink gives true, while the reverse order gives false.
				sequenceContainedSink = elem.IsSink() || _lastBuiltElement.RenderingAttributes.ContainsKey(RenderingAttributes.GraphicalElement.BranchWithSink);
				seqeunceBuilder = seqeunceBuilder.Setup(s => s.AddPrebuiltElement(_lastBuiltElement));
			}
			// Layout fix for empty sequences everywhere (desired for input blocks and top-level sequences, i. e. rungs)
			if (seq.IsEmpty() && this._lastVisitedSequenceKind != KindOfSequence.None)
			{
				// Evaluated only if the parent context had not already handled its rail. The
				// length argument is 0 for an empty sequence.
				bool needLocalPR = !oldSequenceLocalPowerrailAlreadyHandled && CheckIfLocalPowerrailIsNeeded(
					this._lastVisitedSequenceKind, oldSequenceKind,
					this._firstComplexBlockInputFoundGeneral, this._firstComplexBlockInputFoundMostRecent,
					0);
				// A terminator is requested for any empty parallel branch, or for an empty block
				// input once a complex input has been seen.
				bool needTerminator = _visitingParalellBranch
					|| (this._lastVisitedSequenceKind == KindOfSequence.BlockInput &&
						(this._firstComplexBlockInputFoundGeneral || this._firstComplexBlockInputFoundMostRecent));

				seqeunceBuilder = seqeunceBuilder.Setup(s => s.AddPrebuiltElement(GetPowerRailOrTerminatorElement(sequencePath, needTerminator, needLocalPR)));
			}

			// Kind and rail flag are restored only after Build, so nothing built for this sequence
			// sees the parent's state.
			seqeunceBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = seqeunceBuilder.Build();
			this._lastVisitedSequenceKind = oldSequenceKind;
			this._sequenceLocalPowerrailAlreadyHandled = oldSequenceLocalPowerrailAlreadyHandled;

			// A backward compatible "sink" can be an operand with only Output modifier
			// or another deprecated format, e. g. a variable, or a block with EN but without ENO.
			// This must be set, so a jump with negation can connect to those deprecated model sources.
			_lastBuiltElement.RenderingAttributes.AddIf(
				RenderingAttributes.GraphicalElement.BranchWithSink,
				sequenceContainedSink);

			return Traversal.Specific;
		}

		/// <summary>
		/// Leaf visit: builds the operand box from the expression, symbol address and comments, and
		/// the modifier markers. Returns Stop because the operand has no children to visit.
		/// </summary>
		public Traversal Visit(Operand operand)
		{
			var operandPath = GetPathOrThrow(operand);
			OperandLayoutBuilder opLayBuilder = new OperandLayoutBuilder(_options);
			// Symbol address and comment are looked up by expression within _locus, not taken from
			// the model element.
			IOperandSymbolInformation symbolInfo = LadderServices.SymbolInformation.GetOperandSymbolInformation(operand.Expression, _locus);

			opLayBuilder = opLayBuilder.Setup(o => o
				.WithExpression(operand.Expression)
				.WithAddress(symbolInfo.Address)
				.WithComment(operand.Comment)
				.WithSymbolComment(symbolInfo.Comment)
				.WithPath(operandPath)
				.WithConnectionModifierNegateIf(operand.Modifier.Negation)
				.WithConnectionModifierSetIf(operand.Modifier.Storage == Storage.Set)
				.WithConnectionModifierResetIf(operand.Modifier.Storage == Storage.Reset)
				.WithConnectionModifierRisingEdgeIf(operand.Modifier.Edge == Edge.Rising)
				.WithConnectionModifierFallingEdgeIf(operand.Modifier.Edge == Edge.Falling)
				.WithMonitoringValueIf(monitoringPlaceholder, !_visitingBlockInstance && _buildOnlineLayout)
				.WithBreakPointsIf(_buildOnlineLayout));

			// The breakpoint check is handed to the builder as a delegate, so the builder can ask
			// it about any path it creates.
			opLayBuilder.BPCheckDelegate = CheckCanSetBreakpointAtPosition;
			// An InVariable operand feeds something to its right and so connects rightward; an
			// OutVariable operand receives from the left.
			if (this._visitingInVar)
			{
				opLayBuilder = opLayBuilder.Setup(o => o
					.WithRightConnection()
					.WithLineMonitoringIf(_buildOnlineLayout));
			}
			if (this._visitingOutVar)
				opLayBuilder = opLayBuilder.Setup(o => o.WithLeftConnection());


			opLayBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = opLayBuilder.Build();
			return Traversal.Stop;
		}

		/// <summary>
		/// The operand is visited first so _lastBuiltElement holds its layout when the contact
		/// builder embeds it. Modifier flags are applied to both the operand and the contact
		/// symbol.
		/// </summary>
		public Traversal Visit(Contact contact)
		{
			var contactPath = GetPathOrThrow(contact);
			_lvs.AcceptVisitor(this, contact.Operand);

			ContactLayoutBuilder contBuilder = new ContactLayoutBuilder(_options, contactPath);
			contBuilder = contBuilder.Setup(c => c
				.WithOperand(_lastBuiltElement)
				.NegateIf(contact.Operand.Modifier.Negation)
				.WithSetIf(contact.Operand.Modifier.Storage == Storage.Set)
				.WithResetIf(contact.Operand.Modifier.Storage == Storage.Reset)
				.WithRisingEdgeIf(contact.Operand.Modifier.Edge == Edge.Rising)
				.WithFallingEdgeIf(contact.Operand.Modifier.Edge == Edge.Falling)
				.WithLineMonitoringIf(_buildOnlineLayout)
				.WithOnlineLayoutIf(_buildOnlineLayout));

			contBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = contBuilder.Build();
			return Traversal.Specific;
		}

		/// <summary>
		/// Same flow as Visit(Contact), but without line monitoring.
		/// </summary>
		public Traversal Visit(Coil coil)
		{
			var coilPath = GetPathOrThrow(coil);
			_lvs.AcceptVisitor(this, coil.Operand);

			CoilLayoutBuilder coilBuilder = new CoilLayoutBuilder(_options, coilPath);
			coilBuilder = coilBuilder.Setup(c => c
				.WithOperand(_lastBuiltElement)
				.NegateIf(coil.Operand.Modifier.Negation)
				.WithSetIf(coil.Operand.Modifier.Storage == Storage.Set)
				.WithResetIf(coil.Operand.Modifier.Storage == Storage.Reset)
				.WithRisingEdgeIf(coil.Operand.Modifier.Edge == Edge.Rising)
				.WithFallingEdgeIf(coil.Operand.Modifier.Edge == Edge.Falling)
				.WithOnlineLayoutIf(_buildOnlineLayout));

			coilBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = coilBuilder.Build();
			return Traversal.Specific;
		}

		/// <summary>
		/// Leaf element built from the target label and negation only; no options are passed to its
		/// builder.
		/// </summary>
		public Traversal Visit(Jump jump)
		{
			var jumpPath = GetPathOrThrow(jump);
			JumpLayoutBuilder jumpBuilder = new JumpLayoutBuilder(jumpPath);
			jumpBuilder = jumpBuilder.Setup(j => j
				.WithLabel(jump.Target)
				.NegateIf(jump.Negation)
				.WithOnlineLayoutIf(_buildOnlineLayout));

			jumpBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = jumpBuilder.Build();

			return Traversal.Stop;
		}

		/// <summary>
		/// Leaf element like Jump; only negation and online mode affect it.
		/// </summary>
		public Traversal Visit(Return ret)
		{
			var retPath = GetPathOrThrow(ret);
			ReturnLayoutBuilder retBuilder = new ReturnLayoutBuilder(retPath);
			retBuilder = retBuilder.Setup(r => r
				.NegateIf(ret.Negation)
				.WithOnlineLayoutIf(_buildOnlineLayout));

			retBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = retBuilder.Build();
			return Traversal.Stop;

		}

		/// <summary>
		/// Visits each branch in order and adds its built sequence to the parallel. The previous
		/// branch flag is saved and restored, so parallels nested inside a branch keep the flag set
		/// for the rest of the outer branch.
		/// </summary>
		public Traversal Visit(ParallelOpen parallelOpen)
		{
			var parallelOpenPath = GetPathOrThrow(parallelOpen);
			ParallelOpenLayoutBuilder parallelOpenBuilder = new ParallelOpenLayoutBuilder(_options, parallelOpenPath);
			parallelOpenBuilder.BPCheckDelegate = CheckCanSetBreakpointAtPosition;
			bool firstBranchHandledSink = false;
			bool oldVisitingParalellBranch = this._visitingParalellBranch;
			this._visitingParalellBranch = true;
			for (int i = 0; i < parallelOpen.Branches.Length; i++)
			{
				Sequence branch = parallelOpen.Branches[i];
				_lvs.AcceptVisitor(this, branch);

				parallelOpenBuilder.Setup(po => po.AddPrebuiltElement(_lastBuiltElement));

				// Only the first branch decides whether the whole parallel is marked as having a
				// sink. A sink in a later branch is not propagated.
				if (i == 0 && _lastBuiltElement.RenderingAttributes.ContainsKey(RenderingAttributes.GraphicalElement.BranchWithSink))
				{
					firstBranchHandledSink = true;
				}
			}
			this._visitingParalellBranch = oldVisitingParalellBranch;
			parallelOpenBuilder = parallelOpenBuilder.Setup(po => po.WithBreakPointsIf(_buildOnlineLayout));

			parallelOpenBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = parallelOpenBuilder.Build();

			if (firstBranchHandledSink)
				_lastBuiltElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.BranchWithSink);

			return Traversal.Specific;
		}

		/// <summary>
		/// Same as Visit(ParallelOpen), but no sink marker is carried up from any branch.
		/// </summary>
		public Traversal Visit(ParallelClosed parallelClosed)
		{
			var parallelClosedPath = GetPathOrThrow(parallelClosed);
			ParallelClosedLayoutBuilder parallelClosedBuilder = new ParallelClosedLayoutBuilder(_options, parallelClosedPath);
			parallelClosedBuilder.BPCheckDelegate = CheckCanSetBreakpointAtPosition;
			bool oldVisitingParalellBranch = this._visitingParalellBranch;
			this._visitingParalellBranch = true;
			foreach (Sequence branch in parallelClosed.Branches)
			{
				_lvs.AcceptVisitor(this, branch);

				parallelClosedBuilder.Setup(pc => pc.AddPrebuiltElement(_lastBuiltElement));
			}
			parallelClosedBuilder = parallelClosedBuilder.Setup(pc => pc.WithBreakPointsIf(_buildOnlineLayout));
			this._visitingParalellBranch = oldVisitingParalellBranch;
			parallelClosedBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = parallelClosedBuilder.Build();
			return Traversal.Specific;
		}

		public Traversal Visit(Input input)
		{
			// The inputs of blocks are handled by VisitBlockInputs()
			return Traversal.Stop;
		}

		public Traversal Visit(Output output)
		{
			// The outputs of blocks are handled by VisitBlockOutputs()
			return Traversal.Stop;
		}

		/// <summary>
		/// The flag is cleared to false, not restored, after the operand visit. In/out variable
		/// flags are therefore not meant to nest.
		/// </summary>
		public Traversal Visit(InVariable inVariable)
		{
			_visitingInVar = true;
			_lvs.AcceptVisitor(this, inVariable.Operand);
			_visitingInVar = false;

			VariableLayoutBuilder variableBuilder = new VariableLayoutBuilder(_options);
			variableBuilder = variableBuilder.Setup(v => v
				.WithOperand(_lastBuiltElement)
				.WithOnlineLayoutIf(_buildOnlineLayout));

			variableBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = variableBuilder.Build();
			return Traversal.Specific;
		}

		/// <summary>
		/// The up-down stack is added only when this variable is not being laid out as a block
		/// output pin.
		/// </summary>
		public Traversal Visit(OutVariable outVariable)
		{
			_visitingOutVar = true;
			_lvs.AcceptVisitor(this, outVariable.Operand);
			_visitingOutVar = false;

			VariableLayoutBuilder variableBuilder = new VariableLayoutBuilder(_options);
			variableBuilder = variableBuilder.Setup(v => v
				.WithOperand(_lastBuiltElement)
				.WithUpDownStackIf(!_visitingBlockOutput)
				.WithOnlineLayoutIf(_buildOnlineLayout));

			variableBuilder._registeredPathNavs = _pathNavDict;
			_lastBuiltElement = variableBuilder.Build();
			return Traversal.Specific;
		}

		/// <summary>
		/// Builds a block and any complex inputs as a tree. Inputs are visited first: simple inputs
		/// become inline operands and complex input sequences go into blockTreeBuilder. Outputs
		/// follow, then the instance operand, which is visited directly rather than through _lvs.
		/// </summary>
		public Traversal Visit(LadderObject.Block block)
		{
			ILadderPath blockPath = GetPathOrThrow(block);
			BlockTreeLayoutBuilder blockTreeBuilder = new BlockTreeLayoutBuilder(_options);
			BlockLayoutBuilder blockBuilder = new BlockLayoutBuilder(_options, blockPath);
			blockBuilder.BPCheckDelegate = CheckCanSetBreakpointAtPosition;

			this.VisitBlockInputs(block, blockTreeBuilder, blockBuilder);
			this.VisitBlockOutputs(block, blockBuilder);

			// Instance is not an in/out variable => No need to change blockTreeBuilder
			// Use special flag, so no monitoring value appears on an lvalue.
			_visitingBlockInstance = true;
			// Block instance monitoring is suppressed here through the flag, not through an in/out
			// variable flag, so the instance gets neither connection.
			this.Visit(block.Instance);
			_visitingBlockInstance = false;
			blockBuilder = blockBuilder.Setup(b => b.WithInstance(_lastBuiltElement));
			blockBuilder = blockBuilder.Setup(b => b.WithType(block.BlockType));
			blockBuilder = blockBuilder.Setup(b => b.WithOnlineLayoutIf(_buildOnlineLayout));

			blockBuilder._registeredPathNavs = _pathNavDict;
			var builtBlock = blockBuilder.Build();
			// When the block builder used a dummy socket, the block alone is the result and any
			// complex inputs collected in blockTreeBuilder are left out.
			if (blockBuilder.WasBuildWithDummySocket)
			{
				// Do not add row with dummy socket to blockTreeBuilder, but instead
				// simply return the built, dummy-socketed block
				_lastBuiltElement = builtBlock;
			}
			else
			{
				blockTreeBuilder.Setup(bt => bt.WithRootBlock(builtBlock));
				_lastBuiltElement = blockTreeBuilder.Build();
			}
			return Traversal.Specific;
		}

		/// <summary>
		/// Structured text counterpart of Visit(Block), with one input, one output, code text and
		/// no instance.
		/// </summary>
		public Traversal Visit(StructuredTextBlock structuredTextBlock)
		{
			ILadderPath blockPath = GetPathOrThrow(structuredTextBlock);
			BlockTreeLayoutBuilder blockTreeBuilder = new BlockTreeLayoutBuilder(_options);
			BlockLayoutBuilderStructuredText blockBuilder = new BlockLayoutBuilderStructuredText(_options, blockPath);

			this.VisitStructuredTextBlockInput(structuredTextBlock, blockTreeBuilder, blockBuilder);
			this.VisitStructuredTextBlockOutput(structuredTextBlock, blockBuilder);
			// These Setup results are not reassigned to blockBuilder.
			blockBuilder.Setup(b => b.WithCode(structuredTextBlock.Code));
			blockBuilder.Setup(b => b.WithOnlineLayoutIf(_buildOnlineLayout));

			blockBuilder._registeredPathNavs = _pathNavDict;
			var builtBlock = blockBuilder.Build();
			if (blockBuilder.WasBuildWithDummySocket)
			{
				// Do not add row with dummy socket to blockTreeBuilder, but instead
				// simply return the built, dummy-socketed block
				_lastBuiltElement = builtBlock;
			}
			else
			{
				blockTreeBuilder.Setup(bt => bt.WithRootBlock(builtBlock));
				_lastBuiltElement = blockTreeBuilder.Build();
			}
			return Traversal.Specific;
		}

		#endregion

		#region Helper element builders

		/// <summary>
		/// Lays out each input pin. The input's sequence is always visited. A single InVariable
		/// becomes an inline pin operand and the visited sequence is dropped; anything else becomes
		/// a named pin, and its built sequence is added to the block tree as a complex input.
		/// </summary>
		private void VisitBlockInputs(LadderObject.Block block,
			BlockTreeLayoutBuilder blockTreeLayoutBuilder,
			BlockLayoutBuilder blockLayoutBuilder)
		{
			bool oldFirstComplexBlockInputFoundGeneral = _firstComplexBlockInputFoundGeneral;
			// General is cleared only if this block does not sit directly inside a block-input
			// sequence. This lets nested complex inputs see that an outer one was already found.
			if (this._lastVisitedSequenceKind != KindOfSequence.BlockInput)
			{
				_firstComplexBlockInputFoundGeneral = false;
			}

			bool oldFirstComplexBlockInputFoundMostRecent = _firstComplexBlockInputFoundMostRecent;
			// MostRecent always starts false for a new block and turns true at its first complex
			// input.
			_firstComplexBlockInputFoundMostRecent = false;

			foreach (var currentInput in block.Inputs)
			{
				var inputPath = GetPathOrThrow(currentInput);

				bool oldSequenceLocalPowerrailAlreadyHandled = _sequenceLocalPowerrailAlreadyHandled;
				// Each input sequence starts without a handled rail, so HandleFirstSequenceElement
				// may add one. The caller's value is put back afterward.
				_sequenceLocalPowerrailAlreadyHandled = false;
				_lvs.AcceptVisitor(this, currentInput.Sequence);
				_sequenceLocalPowerrailAlreadyHandled = oldSequenceLocalPowerrailAlreadyHandled;

				// Add rendering attributes of pin, not operand, because pin is labeled
				SlimDictionary<RenderingAttributes.GraphicalElement, object> renderingAttributes = new SlimDictionary<RenderingAttributes.GraphicalElement, object>();
				this.VisitBlockAddPinRenderingAttributes(renderingAttributes, currentInput.Pin.Modifier);

				InVariable iv;
				// Example for inputs A (single variable), B and C (contact chains, kind
				// BlockInput, parent kind not BlockInput). A becomes inline. B is visited with
				// MostRecent false, so it gets a power rail, then sets both flags. C is visited
				// with MostRecent true and length > 0, so it gets a terminator.
				if (TryGetSingleInVariable(currentInput, out iv))
				{
					// The InVariable is not visited; its operand is rebuilt inline from the same
					// symbol lookup.
					var varPath = GetPathOrThrow(iv.Operand);
					IOperandSymbolInformation symbolInfo = LadderServices.SymbolInformation.GetOperandSymbolInformation(iv.Operand.Expression, _locus);
					// Do not visit inVariable => Would create OperandLayoutBuilder twice (constructer argument, and in sequence)

					blockLayoutBuilder = blockLayoutBuilder.Setup(b => b
						.WithInputs(inputs => inputs
							.Add(input => input
								.WithName(currentInput.Pin.Name)
								.WithOperand(o => o
									.WithExpression(iv.Operand.Expression)
									.WithComment(iv.Operand.Comment)
									.WithAddress(symbolInfo.Address)
									.WithSymbolComment(symbolInfo.Comment)
									.WithPath(varPath)
									.WithRightConnection()
									.WithConnectionModifierNegateIf(iv.Operand.Modifier.Negation)
									.WithConnectionModifierSetIf(iv.Operand.Modifier.Storage == Storage.Set)
									.WithConnectionModifierResetIf(iv.Operand.Modifier.Storage == Storage.Reset)
									.WithConnectionModifierFallingEdgeIf(iv.Operand.Modifier.Edge == Edge.Falling)
									.WithConnectionModifierRisingEdgeIf(iv.Operand.Modifier.Edge == Edge.Rising)
									.WithMonitoringValueIf(monitoringPlaceholder, _buildOnlineLayout)
									.WithBreakPointsIf(_buildOnlineLayout)
									.WithLineMonitoringIf(_buildOnlineLayout)
								)
								// Setting of rendering attributes and identification must occors after setting of operand (see above: WithOperand())
								.WithRenderingAttributes(renderingAttributes)
								.WithPath(inputPath))));
				}
				else
				{
					blockLayoutBuilder = blockLayoutBuilder.Setup(b => b.WithInputs(inputs => inputs
																									.Add(inputPin => inputPin
																										.WithName(currentInput.Pin.Name)
																										.WithRenderingAttributes(renderingAttributes)
																										.WithPath(inputPath))));

					// Add the complex input (the visited input sequence) to the block tree
					blockTreeLayoutBuilder.Setup(b => b.AddPrebuiltElement(_lastBuiltElement));

					// These are set after the sequence was visited, so they affect only later
					// inputs of this block and their nested content.
					this._firstComplexBlockInputFoundMostRecent = true;
					this._firstComplexBlockInputFoundGeneral = true;
				}
			}

			// Restored so sibling elements after this block see the flags as they were before it.
			_firstComplexBlockInputFoundGeneral = oldFirstComplexBlockInputFoundGeneral;
			_firstComplexBlockInputFoundMostRecent = oldFirstComplexBlockInputFoundMostRecent;
		}

		/// <summary>
		/// Single-input version of VisitBlockInputs. Unlike it, the rail flag is not cleared around
		/// the input visit, so the input sequence starts with the caller's value.
		/// </summary>
		private void VisitStructuredTextBlockInput(StructuredTextBlock structuredTextBlock,
			BlockTreeLayoutBuilder blockTreeLayoutBuilder,
			BlockLayoutBuilderStructuredText structuredTextBlockLayoutBuilder)
		{
			bool oldFirstComplexBlockInputFoundMostRecent = this._firstComplexBlockInputFoundMostRecent;
			bool oldFirstComplexBlockInputFoundGeneral = this._firstComplexBlockInputFoundGeneral;
			if (this._lastVisitedSequenceKind != KindOfSequence.BlockInput)
			{
				this._firstComplexBlockInputFoundGeneral = false;
			}
			// MostRecent is always cleared here, and General only outside a block-input sequence,
			// as in VisitBlockInputs.
			this._firstComplexBlockInputFoundMostRecent = false;

			var currentInput = structuredTextBlock.Input;
			var inputPath = GetPathOrThrow(currentInput);
			_lvs.AcceptVisitor(this, currentInput.Sequence);

			// Add rendering attributes of pin, not operand, because pin is labeled
			SlimDictionary<RenderingAttributes.GraphicalElement, object> renderingAttributes = new SlimDictionary<RenderingAttributes.GraphicalElement, object>();
			this.VisitBlockAddPinRenderingAttributes(renderingAttributes, currentInput.Pin.Modifier);

			InVariable iv;
			// Applies the same single-InVariable test as the regular block path.
			if (TryGetSingleStructuredTextInVariable(currentInput, out iv))
			{
				var varPath = GetPathOrThrow(iv.Operand);
				IOperandSymbolInformation symbolInfo = LadderServices.SymbolInformation.GetOperandSymbolInformation(iv.Operand.Expression, _locus);
				// Do not visit inVariable => Would create OperandLayoutBuilder twice (constructer argument, and in sequence)

				structuredTextBlockLayoutBuilder.Setup(b => b
					.WithInputs(inputs => inputs
						.Add(input => input
							.WithName(currentInput.Pin.Name)
							.WithOperand(o => o
								.WithExpression(iv.Operand.Expression)
								.WithComment(iv.Operand.Comment)
								.WithAddress(symbolInfo.Address)
								.WithSymbolComment(symbolInfo.Comment)
								.WithPath(varPath)
								.WithRightConnection()
								.WithConnectionModifierNegateIf(iv.Operand.Modifier.Negation)
								.WithConnectionModifierSetIf(iv.Operand.Modifier.Storage == Storage.Set)
								.WithConnectionModifierResetIf(iv.Operand.Modifier.Storage == Storage.Reset)
								.WithConnectionModifierFallingEdgeIf(iv.Operand.Modifier.Edge == Edge.Falling)
								.WithConnectionModifierRisingEdgeIf(iv.Operand.Modifier.Edge == Edge.Rising)
								.WithMonitoringValueIf(monitoringPlaceholder, _buildOnlineLayout)
								.WithBreakPointsIf(_buildOnlineLayout)
								.WithLineMonitoringIf(_buildOnlineLayout)
							)
							// Setting of rendering attributes and identification must occors after setting of operand (see above: WithOperand())
							.WithRenderingAttributes(renderingAttributes)
							.WithPath(inputPath))));
			}
			else
			{
				structuredTextBlockLayoutBuilder.Setup(b => b.WithInputs(inputs => inputs
																								.Add(inputPin => inputPin
																									.WithName(currentInput.Pin.Name)
																									.WithRenderingAttributes(renderingAttributes)
																									.WithPath(inputPath))));

				// Add the complex input (the visited input sequence) to the block tree
				blockTreeLayoutBuilder.Setup(b => b.AddPrebuiltElement(_lastBuiltElement));

				// With only one input, these values are seen only by content nested under this
				// block, and they are restored right below.
				this._firstComplexBlockInputFoundGeneral = true;
				this._firstComplexBlockInputFoundMostRecent = true;
			}

			this._firstComplexBlockInputFoundGeneral = oldFirstComplexBlockInputFoundGeneral;
			this._firstComplexBlockInputFoundMostRecent = oldFirstComplexBlockInputFoundMostRecent;
		}

		/// <summary>
		/// Adds one output pin per block output. An unconnected output becomes a named pin only. A
		/// connected one visits its OutVariable, with up-down stack suppressed, and then rebuilds
		/// the operand inline on the pin.
		/// </summary>
		private void VisitBlockOutputs(LadderObject.Block block, BlockLayoutBuilder blockLayoutBuilder)
		{
			for (int i = 0; i < block.Outputs.Length; i++)
			{
				SlimDictionary<RenderingAttributes.GraphicalElement, object> renderingAttributes = new SlimDictionary<RenderingAttributes.GraphicalElement, object>();
				var currentOutput = block.Outputs[i];
				var outputPath = GetPathOrThrow(currentOutput);

				// Negation and Edge is handled in VisitBlockAddPinRenderingAttributes,
				// which renders a hook region (negation) or detector regions (edge detection).
				VisitBlockAddPinRenderingAttributes(renderingAttributes, currentOutput.Pin.Modifier);

				// This rendering attribute helps renders to add breakpoint regions for coils near block outputs.
				// A coil can be negated, and therefore connected to a pin output that is marked negated (pin output symbol with a hook).
				renderingAttributes.AddIf(RenderingAttributes.GraphicalElement.CoilMayNegateOutputPin, _buildOnlineLayout);

				// A null OutVariable marks an unconnected output.
				if (currentOutput.OutVariable == null)
				{
					// Dummy output (no variable connected)
					blockLayoutBuilder = blockLayoutBuilder.Setup(b => b
						.WithOutputs(outputs => outputs
							.Add(output => output
								.WithName(currentOutput.Pin.Name)
								.WithRenderingAttributes(renderingAttributes)
								.WithPath(outputPath))));
				}
				else
				{
					// The flag only affects the OutVariable visit. The operand shown on the pin is
					// built again below from the same model data.
					_visitingBlockOutput = true;
					OutVariable ov = currentOutput.OutVariable;
					_lvs.AcceptVisitor(this, ov);
					_visitingBlockOutput = false;

					var varPath = GetPathOrThrow(ov.Operand);
					IOperandSymbolInformation symbolInfo = LadderServices.SymbolInformation.GetOperandSymbolInformation(ov.Operand.Expression, _locus);

					blockLayoutBuilder = blockLayoutBuilder.Setup(b => b
						.WithOutputs(outputs => outputs
							.Add(output => output
								.WithName(currentOutput.Pin.Name)
								.WithOperand(o => o
									.WithExpression(ov.Operand.Expression)
									.WithComment(ov.Operand.Comment)
									.WithAddress(symbolInfo.Address)
									.WithSymbolComment(symbolInfo.Comment)
									.WithPath(varPath)
									.WithLeftConnection()
									.WithConnectionModifierNegateIf(ov.Operand.Modifier.Negation)
									.WithConnectionModifierSetIf(ov.Operand.Modifier.Storage == Storage.Set)
									.WithConnectionModifierResetIf(ov.Operand.Modifier.Storage == Storage.Reset)
									.WithConnectionModifierFallingEdgeIf(ov.Operand.Modifier.Edge == Edge.Falling)
									.WithConnectionModifierRisingEdgeIf(ov.Operand.Modifier.Edge == Edge.Rising)
									.WithMonitoringValueIf(monitoringPlaceholder, _buildOnlineLayout)
									.WithBreakPointsIf(_buildOnlineLayout))
								// Setting of rendering attributes and identification must occors after setting of operand (see above: .WithOperand())
								.WithRenderingAttributes(renderingAttributes)
								.WithPath(outputPath))));
				}
			}
		}

		/// <summary>
		/// Output counterpart for structured text blocks. It does not set _visitingBlockOutput, so
		/// the visited OutVariable is built with the up-down stack. Only the inline operand below
		/// reaches the block layout.
		/// </summary>
		private void VisitStructuredTextBlockOutput(StructuredTextBlock structuredTextBlock, BlockLayoutBuilderStructuredText structuredTextBlockLayoutBuilder)
		{
			SlimDictionary<RenderingAttributes.GraphicalElement, object> renderingAttributes = new SlimDictionary<RenderingAttributes.GraphicalElement, object>();
			var currentOutput = structuredTextBlock.Output;
			var outputPath = GetPathOrThrow(currentOutput);

			// Negation and Edge is handled in VisitBlockAddPinRenderingAttributes,
			// which renders a hook region (negation) or detector regions (edge detection).
			VisitBlockAddPinRenderingAttributes(renderingAttributes, currentOutput.Pin.Modifier);

			// This rendering attribute helps renders to add breakpoint regions for coils near block outputs.
			// A coil can be negated, and therefore connected to a pin output that is marked negated (pin output symbol with a hook).
			renderingAttributes.AddIf(RenderingAttributes.GraphicalElement.CoilMayNegateOutputPin, _buildOnlineLayout);

			if (currentOutput.OutVariable == null)
			{
				// Dummy output (no variable connected)
				structuredTextBlockLayoutBuilder.Setup(b => b
					.WithOutputs(outputs => outputs
						.Add(output => output
							.WithName(currentOutput.Pin.Name)
							.WithRenderingAttributes(renderingAttributes)
							.WithPath(outputPath))));
			}
			else
			{
				OutVariable ov = currentOutput.OutVariable;
				_lvs.AcceptVisitor(this, ov);

				var varPath = GetPathOrThrow(ov.Operand);
				IOperandSymbolInformation symbolInfo = LadderServices.SymbolInformation.GetOperandSymbolInformation(ov.Operand.Expression, _locus);

				structuredTextBlockLayoutBuilder.Setup(b => b
					.WithOutputs(outputs => outputs
						.Add(output => output
							.WithName(currentOutput.Pin.Name)
							.WithOperand(o => o
								.WithExpression(ov.Operand.Expression)
								.WithComment(ov.Operand.Comment)
								.WithAddress(symbolInfo.Address)
								.WithSymbolComment(symbolInfo.Comment)
								.WithPath(varPath)
								.WithLeftConnection()
								.WithConnectionModifierNegateIf(ov.Operand.Modifier.Negation)
								.WithConnectionModifierSetIf(ov.Operand.Modifier.Storage == Storage.Set)
								.WithConnectionModifierResetIf(ov.Operand.Modifier.Storage == Storage.Reset)
								.WithConnectionModifierFallingEdgeIf(ov.Operand.Modifier.Edge == Edge.Falling)
								.WithConnectionModifierRisingEdgeIf(ov.Operand.Modifier.Edge == Edge.Rising)
								.WithMonitoringValueIf(monitoringPlaceholder, _buildOnlineLayout)
								.WithBreakPointsIf(_buildOnlineLayout))
							// Setting of rendering attributes and identification must occors after setting of operand (see above: .WithOperand())
							.WithRenderingAttributes(renderingAttributes)
							.WithPath(outputPath))));
			}
		}


		// Used by VisitBlockInputs(), VisitBlockOutputs() and their structured text counterparts, which share most rendering
		private void VisitBlockAddPinRenderingAttributes(IDictionary<RenderingAttributes.GraphicalElement, object> renderingAttributes, Modifier mod)
		{
			// Each key is added only when its condition holds. Edge and Storage each hold one
			// value, so at most one edge key and at most one storage key are added.
			renderingAttributes.AddIf(RenderingAttributes.GraphicalElement.ModifierNegated, mod.Negation);
			renderingAttributes.AddIf(RenderingAttributes.GraphicalElement.ModifierEdgeRising, mod.Edge == Edge.Rising);
			renderingAttributes.AddIf(RenderingAttributes.GraphicalElement.ModifierEdgeFalling, mod.Edge == Edge.Falling);
			renderingAttributes.AddIf(RenderingAttributes.GraphicalElement.ModifierSet, mod.Storage == Storage.Set);
			renderingAttributes.AddIf(RenderingAttributes.GraphicalElement.ModifierReset, mod.Storage == Storage.Reset);
		}

		#endregion

		#region Static utility methods

		/// <summary>
		/// Returns a terminator only when both flags are true; any other combination gives a power
		/// rail. Both use a path made of the network id, an empty index array and NetworkPowerRail,
		/// so every rail in a network shares one path.
		/// </summary>
		public static LayoutElementBase GetPowerRailOrTerminatorElement(ILadderPath basePath, bool terminator, bool needsLocalPowerRail)
		{
			if (terminator && needsLocalPowerRail)
				return new TerminatorLayoutBuilder(new LadderPath(basePath.NetworkId, new ushort[] {}, LadderPathPart.NetworkPowerRail)).Build();
			else
				return new PowerRailLayoutBuilder(new LadderPath(basePath.NetworkId, new ushort[] {}, LadderPathPart.NetworkPowerRail)).Build();
		}

		/// <summary>
		/// Throws InvalidOperationException both when no identification model was given and when it
		/// has no path for the object. A non-null result is guaranteed.
		/// </summary>
		public ILadderPath GetPathOrThrow(object objectToCheck)
		{
			if (_identModel == null)
			{
				throw new InvalidOperationException("The " + typeof(IdentificationModel) + " was not initialized yet.");
			}

			ILadderPath path = _identModel.GetPath(objectToCheck);
			if (path == null)
			{
				throw new InvalidOperationException(
					"Identification model does not know the item " + objectToCheck);
			}

			return path;
		}

		/// <summary>
		/// Returns false when the path is null, the layout is offline, or the path maps to no
		/// object. Otherwise the object's position id decides breakpoint eligibility in the online
		/// and offline loci.
		/// </summary>
		private bool CheckCanSetBreakpointAtPosition(ILadderPath pathToCheck)
		{
			if (pathToCheck == null || !_buildOnlineLayout) return false;
			if (_identModel == null)
			{
				throw new InvalidOperationException("The " + typeof(IdentificationModel) + " was not initialized yet.");
			}
			var o = _identModel.GetObject(pathToCheck);
			if (o == null) return false;
			long posIdToCheck = _identModel.GetPositionId(o);
			return LadderServices.BreakpointInformation.IsBreakpointPosition(_onlineAppLocus, _locus, posIdToCheck);
		}

		/// <summary>
		/// Parallel open branches never need a local rail. A block input entered from a non-input
		/// sequence needs one if a complex input was already found in the current block. Nested
		/// block inputs require both General and MostRecent. A length of 0 gives false in every
		/// branch.
		/// </summary>
		private static bool CheckIfLocalPowerrailIsNeeded(
			KindOfSequence currentSequenceKind, KindOfSequence oldSequenceKind,
			bool wasFirstComplexBlockInputFoundGeneral, bool wasFirstComplexBlockInputFoundMostRecent,
			int currentSequenceLength)
		{
			if (currentSequenceKind == KindOfSequence.ParallelOpenBranch)
			{
				// No local power rail required; top level power rail will be used instead.
				return false;
			}

			bool needLocalPR;
			if (currentSequenceKind == KindOfSequence.BlockInput && oldSequenceKind != KindOfSequence.BlockInput)
			{
				needLocalPR = wasFirstComplexBlockInputFoundMostRecent && currentSequenceLength > 0;
			}
			else
			{
				needLocalPR = wasFirstComplexBlockInputFoundGeneral
					&& wasFirstComplexBlockInputFoundMostRecent && currentSequenceLength > 0;
			}
			return needLocalPR;
		}

		/// <summary>
		/// Checked in order: a source first element supplies its own rail; a block to be
		/// sequentialized defers to its input sequence; a network sequence gets a plain power rail;
		/// a block input not yet handled gets a terminator or power rail. Any other case adds
		/// nothing.
		/// </summary>
		private static void HandleFirstSequenceElement(ILadderElement elem,
			SequenceCheckParameters scParams, ILadderPath path,
			ref bool sequenceLocalPowerrailAlreadyHandled, ref SequenceLayoutBuilder sequenceBuilder)
		{
			// Handle the first element in the sequence...
			if (elem.IsSource())
			{
				// DO NOT add a power rail. The source will handle that.
				sequenceLocalPowerrailAlreadyHandled = true;
			}
			else if (elem is Block b && b.IsToSequentialize())
			{
				// DO NOT add a power rail. The block input sequence will handle that.
				sequenceLocalPowerrailAlreadyHandled = false;
			}
			else if (scParams.LastVisitedSequenceKind == KindOfSequence.Network)
			{
				// Add a power rail because no element has already triggered the rendering of a powerrail.
				sequenceBuilder = sequenceBuilder.Setup(s =>
					s.AddPrebuiltElement(GetPowerRailOrTerminatorElement(path, false, false)));
			}
			else if (scParams.LastVisitedSequenceKind == KindOfSequence.BlockInput &&
				scParams.OldSequenceLocalPowerrailAlreadyHandled == false) // e. g. nested complex block input
			{
				// Returns without setting the rail flag, so the nested block's input sequences
				// make the decision.
				if ((elem is Block) || (elem is StructuredTextBlock))
				{
					// DO NOT add a powerrail: The block in this complex block input will handle that.
					return;
				}
				// Passes the real sequence length, so a non-empty input can get a terminator.
				bool needLocalPR = CheckIfLocalPowerrailIsNeeded(
					scParams.LastVisitedSequenceKind, scParams.OldSequenceKind,
					scParams.FirstComplexBlockInputFoundGeneral, scParams.FirstComplexBlockInputFoundMostRecent,
					scParams.SequenceLength);
				sequenceBuilder = sequenceBuilder.Setup(s =>
					s.AddPrebuiltElement(
						GetPowerRailOrTerminatorElement(path,
						/*terminator: */true,
						/*needLocalPowerRail: */needLocalPR)));
				// Marked handled, so the empty-sequence path and nested checks do not add a second
				// rail for this sequence.
				sequenceLocalPowerrailAlreadyHandled = true;
			}
		}

		/// <summary>
		/// Immutable-by-use snapshot of the visitor state, so the static helper can decide without
		/// touching fields.
		/// </summary>
		internal class SequenceCheckParameters
		{
			internal bool OldSequenceLocalPowerrailAlreadyHandled { get; set; }
			internal bool FirstComplexBlockInputFoundGeneral { get; set; }
			internal bool FirstComplexBlockInputFoundMostRecent { get; set; }
			internal int SequenceLength { get; set; }
			internal KindOfSequence LastVisitedSequenceKind { get; set; }
			internal KindOfSequence OldSequenceKind { get; set; }
		}

		/// <summary>
		/// Maps the modification enum one to one. Any value not listed, and a null _mods, gives
		/// Modification.None.
		/// </summary>
		private RenderingAttributes.Modification GetMod(object o)
		{
			if (_mods == null)
				return RenderingAttributes.Modification.None;

			switch (_mods.GetMod(o))
			{
				case Mod.Added:
					return RenderingAttributes.Modification.Added;
				case Mod.Changed:
					return RenderingAttributes.Modification.Changed;
				case Mod.Deleted:
					return RenderingAttributes.Modification.Deleted;
				case Mod.SwitchOn:
					return RenderingAttributes.Modification.SwitchOn;
				case Mod.SwitchOff:
					return RenderingAttributes.Modification.SwitchOff;
				case Mod.BreakPoint:
					return RenderingAttributes.Modification.BreakPoint;
				default:
					return RenderingAttributes.Modification.None;
			}
		}

		#endregion

		#region Unit tests helpers
		/// <summary>
		/// True only when the input sequence has exactly one element and that element is an
		/// InVariable. An empty sequence or two elements give false with a null out value.
		/// </summary>
		internal static bool TryGetSingleInVariable(Input input, out InVariable inVariable)
		{
			inVariable = null;
			if (input.Sequence.Elements.Length == 1) inVariable = input.Sequence.Elements[0] as InVariable;
			return inVariable != null;
		}
		/// <summary>
		/// Applies the same test as TryGetSingleInVariable and is used by the structured text block
		/// path.
		/// </summary>
		internal static bool TryGetSingleStructuredTextInVariable(Input input, out InVariable inVariable)
		{
			inVariable = null;
			if (input.Sequence.Elements.Length == 1 ) inVariable = input.Sequence.Elements[0] as InVariable;
			return inVariable != null;
		}

		#endregion
	}
}
