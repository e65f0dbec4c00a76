/*
 * Builds language-model code for ladder networks by walking ladder elements with a visitor.
 * ImplVarList keeps the hidden implicit variables of one POU, keyed by names built from a POU
 * prefix, a kind tag and a position id. AbstractLanguageModelSnippetProvider receives Visit calls
 * through the ladder visitor service and keeps the expression built so far in _expression, along
 * with a set of context flags. It saves and restores those flags around block inputs and closed
 * parallel branches, and hands each element to an overridable Process method or an abstract hook.
 * BlockInfo collects, once per visited block, what a subclass needs to emit the call: the type
 * parts, EN/ENO, the instance, the outputs and the kind of call.
 */
namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using PELTELOR.ELREVIA.LadderObject.Identification;
    using PELTELOR.ELREVIA.LadderObject.Util;
    using PELTELOR.ELREVIA.LadderObject.Visitor;
    using PELTELOR.ElreVia.Core.LanguageModel;

    /// <summary>
    /// Holds the implicit variables of a single POU, at most one per generated name; the POU name
    /// given to the constructor becomes the prefix of every name.
    /// </summary>
    public class ImplVarList
    {
        private readonly string _stPOUName;
        /// <summary>
        /// Keyed by full variable name, so adding the same kind and id a second time finds the key
        /// and creates nothing new.
        /// </summary>
        private readonly Dictionary<string, ImplicitVariable> _implVariables = new Dictionary<string, ImplicitVariable>();

        public ImplVarList(string stPouName)
        {
            _stPOUName = stPouName;
        }

        /// <summary>
        /// A fresh list is built on every get, so callers can change it without touching the stored
        /// variables; its order is that of the dictionary's Values.
        /// </summary>
        public List<ImplicitVariable> List
        {
            get
            {
                List<ImplicitVariable> instanceList = new List<ImplicitVariable>();
                instanceList.AddRange(_implVariables.Values);
                return instanceList;
            }
        }

        /// <summary>
        /// No type is given here, so the variable gets the default "__LAZY" type from AddVariable.
        /// </summary>
        public ImplicitVariable Add(long id)
        {
            return AddVariable(GetImplicitVariableName(id));
        }

        public ImplicitVariable AddEn(long id)
        {
            return AddVariable(GetImplicitEnVariableName(id), "BOOL");
        }

        public ImplicitVariable AddEnEno(long id)
        {
            return AddVariable(GetImplicitEnEnoVariableName(id), "BOOL");
        }

        /// <summary>
        /// A rising-edge request creates an R_TRIG instance and a falling-edge request an F_TRIG,
        /// each under its own name tag, so both can exist for the same id.
        /// </summary>
        public ImplicitVariable AddTrigger(long id, bool bRTrig)
        {
            return AddVariable(GetImplicitTriggerVariableName(id, bRTrig), bRTrig ? "R_TRIG" : "F_TRIG");
        }

        public ImplicitVariable AddParallelOpen(long varId)
        {
            return AddVariable(GetImplicitParallelOpenVariableName(varId));
        }

        public ImplicitVariable AddParallelBranch(long id, bool bInput)
        {
            return AddVariable(GetImplicitParallelBranchVariableName(id, bInput), "BOOL");
        }

        /// <summary>
        /// Returns null when the name already exists, so callers must treat null as "already
        /// created" and use GetVar to get the existing variable. Each new variable carries a "hide"
        /// attribute with a null value.
        /// </summary>
        private ImplicitVariable AddVariable(string stVarName, string stType = "__LAZY")
        {
            if (!_implVariables.ContainsKey(stVarName))
            {
                var theImplicitVariable = new ImplicitVariable(stVarName, stType);
                theImplicitVariable.AddAttribute(new Attribute("hide", null));
                _implVariables.Add(stVarName, theImplicitVariable);
                return theImplicitVariable;
            }
            return null;
        }

        /// <summary>
        /// Unknown names give null instead of throwing.
        /// </summary>
        public ImplicitVariable GetVar(string stImplVarName)
        {
            ImplicitVariable var;
            return _implVariables.TryGetValue(stImplVarName, out var) ? var : null;
        }

        #region Name Creation: Instance Methods

        private string GetImplicitEnVariableName(long id)
        {
            return GetImplicitEnVariableName(_stPOUName, id);
        }

        private string GetImplicitEnEnoVariableName(long id)
        {
            return GetImplicitEnEnoVariableName(_stPOUName, id);
        }

        private string GetImplicitTriggerVariableName(long id, bool bRTrig)
        {
            return GetImplicitTriggerVariableName(_stPOUName, id, bRTrig);
        }

        private string GetImplicitParallelOpenVariableName(long varId)
        {
            return GetImplicitParallelOpenVariableName(_stPOUName, varId);
        }

        private string GetImplicitParallelBranchVariableName(long id, bool bInput)
        {
            return GetImplicitParallelBranchVariableName(_stPOUName, id, bInput);
        }
        #endregion

        #region Name Creation: Static Methods

        /// <summary>
        /// A null or empty object name gives an empty prefix, so the name starts directly with its
        /// kind tag; "MAIN" gives "__MAIN".
        /// </summary>
        public static string GetPrefix(string stObjectName)
        {
            return string.IsNullOrEmpty(stObjectName) ? string.Empty : "__" + stObjectName;
        }

        public string GetImplicitVariableName(long id)
        {
            return GetImplicitVariableName(_stPOUName, id);
        }

        /// <summary>
        /// Example: object "MAIN" and id 5 give "__MAIN__ImpVar5", and id -5 gives
        /// "__MAIN__ImpVar_5".
        /// </summary>
        public static string GetImplicitVariableName(string stObjectName, long id)
        {
            var stPrefix = GetPrefix(stObjectName);
            return string.Format("{0}__ImpVar{1}", stPrefix, IdToString(id));
        }

        public static string GetImplicitEnVariableName(string stObjectName, long id)
        {
            return GetPrefix(stObjectName) + "__EN" + IdToString(id);
        }

        public static string GetImplicitEnEnoVariableName(string stObjectName, long id)
        {
            return GetPrefix(stObjectName) + "__ENENO" + IdToString(id);
        }

        /// <summary>
        /// Example: object "P", id 12 and a rising edge give "__P__RT12"; a falling edge gives
        /// "__P__FT12".
        /// </summary>
        public static string GetImplicitTriggerVariableName(string stObjectName, long id, bool bRTrig)
        {
            return GetPrefix(stObjectName) + (bRTrig ? "__RT" : "__FT") + IdToString(id);
        }

        public static string GetImplicitParallelOpenVariableName(string stObjectName, long varId)
        {
            return GetPrefix(stObjectName) + "__B" + IdToString(varId);
        }

        /// <summary>
        /// The input side and the output side of a branch get different tags (__P_IN and __P_OUT),
        /// so one id can give two separate BOOL variables.
        /// </summary>
        public static string GetImplicitParallelBranchVariableName(string stObjectName, long id, bool bInput)
        {
            return GetPrefix(stObjectName) + (bInput ? "__P_IN" : "__P_OUT") + IdToString(id);
        }

        /// <summary>
        /// A negative id is written with a leading underscore instead of a minus sign, so -7
        /// becomes "_7" and the name stays made of identifier characters.
        /// </summary>
        private static string IdToString(long id)
        {
            return id < 0 ? string.Format("_{0}", -id) : string.Format("{0}", id);
        }
        #endregion
    }

    /// <summary>
    /// Base visitor that turns ladder elements into expressions and statements. Subclasses supply
    /// the Result, the trigger hooks and the parallel-branch hooks, and override the Process
    /// methods they need.
    /// </summary>
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Rule does not make sense for a class implementing a visitor pattern.")]
    internal abstract class AbstractLanguageModelSnippetProvider : ILadderVisitor
    {
        /// <summary>
        /// Set from the parameters in the constructor, or OwnerObjectType.Default when there are no
        /// parameters.
        /// </summary>
        protected OwnerObjectType _ownerObjectType;
        protected ILocus _locus;
        private readonly LanguageModelParams _modelParams;
        /// <summary>
        /// The power-flow expression reaching the current element; nested visits replace it, and
        /// callers read it back through Expression.
        /// </summary>
        protected IExpression _expression;
        /// <summary>
        /// Set only while the branches of a pure-contact closed parallel are visited; it holds the
        /// expression that flowed into the parallel.
        /// </summary>
        protected IExpression _expressionInParallelClosed;
        protected readonly IIdentificationModel _identificationModel;
        protected long _id;
        /// <summary>
        /// Every nested visit is dispatched through this service via AcceptVisitor.
        /// </summary>
        protected readonly ILadderVisitorService _lvs;

        /// <summary>
        /// StoreState saves these five flags, ClearState resets them and RestoreState puts them
        /// back. _nIndexInSequence and _bLastInSequence are not part of State, so nested visits
        /// leave them unchanged.
        /// </summary>
        protected bool _bInParallelOpen;
        protected bool _bInParallelClosed;
        protected bool _bInBlockInput;
        protected bool _bInBlockInputInParallel;
        protected int _nIndexInSequence;
        protected bool _bLastInSequence;
        protected bool _bNextIsSink;
        /// <summary>
        /// The EN block fields are reset together with _expression by ClearExpression.
        /// </summary>
        protected IExpression _expressionEnBlock;
        protected IExpression _expressionEnBlockPin;
        protected IStatement _callStatementEnBlock;

        public abstract ISequenceStatement Result { get; }

        protected abstract void Trigger(Operand operand);

        protected abstract IExpression Trigger(Operand operand, IExpression expression);

        protected abstract void Trigger(Input input, IExpression expression);

        /// <summary>
        /// Called only when a closed parallel contains something other than contacts, before any
        /// branch is visited; the expression it leaves in _expression becomes the start of every
        /// branch.
        /// </summary>
        protected abstract void BeforeVisitTrees(ParallelClosed parallelClosed, IExpression exprInput);

        /// <summary>
        /// Receives one expression per branch, in branch order.
        /// </summary>
        protected abstract void AfterVisitTrees(ParallelClosed parallelClosed, List<IExpression> expressions);

        /// <summary>
        /// Never null after construction; it is empty when there are no parameters or when the
        /// owner name is null or empty.
        /// </summary>
        protected string ObjectName { get; }

        protected bool IsParentAFunctionBlock { get; }

        protected ISequenceStatement Res { get; }

        protected LanguageModelParams ModelParameters
        {
            get { return _modelParams; }
        }

        #region Constructors

        /// <summary>
        /// The builder passed in the parameters is used when there is one; otherwise a new one is
        /// made by the factory. Either way it is wrapped in a LadderLanguageModelBuilder.
        /// </summary>
        protected AbstractLanguageModelSnippetProvider(LanguageModelServiceParams parameters, IIdentificationModel identificationModel, ILadderVisitorService lvs)
        {
            if ((parameters == null) || (parameters.Builder == null))
            {
                ILanguageModelBuilder6 builder = LadderServices.LanguageModelBuilderFactory.CreateLanguageModelBuilder();
                Builder = new LadderLanguageModelBuilder(builder);
            }
            else
            {
                Builder = new LadderLanguageModelBuilder(parameters.Builder);
            }

            if (parameters != null)
            {
                _ownerObjectType = parameters.OwnerObjectType;
                ObjectName = (String.IsNullOrEmpty(parameters.OwnerObjectName)) ? string.Empty : parameters.OwnerObjectName;
                IsParentAFunctionBlock = parameters.ParentObjectIsFunctionBlock;
                _modelParams = parameters.LanguageModelParams;
                _locus = parameters.Locus;
            }
            else
            {
                _ownerObjectType = OwnerObjectType.Default;
                ObjectName = string.Empty;
                IsParentAFunctionBlock = false;
                _modelParams = LanguageModelParams.None;
                _locus = null;
            }
            _identificationModel = identificationModel;
            _lvs = lvs;
            // Has to run after Builder is assigned, because the empty sequence statement is
            // created by it.
            Res = Builder.CreateNullSequenceStatement();
        }
        #endregion

        public LadderLanguageModelBuilder Builder { get; private set; }

        public Traversal Visit(LadderDataModel model)
        {
            return Process(model);
        }

        /// <summary>
        /// Each network starts with cleared flags, so context from the previous network does not
        /// carry over; _expression is not cleared here.
        /// </summary>
        public Traversal Visit(Network network)
        {
            ClearState();
            return Process(network);
        }

        public Traversal Visit(Sequence seq)
        {
            return Process(seq);
        }

        public Traversal Visit(Operand operand)
        {
            return Process(operand);
        }

        public Traversal Visit(Contact contact)
        {
            return Process(contact);
        }

        public Traversal Visit(Coil coil)
        {
            return Process(coil);
        }

        /// <summary>
        /// Visits every block input with its own expression and collects the resulting expressions
        /// in input order. Only the main input, if there is one, starts from the expression that
        /// reached the block. The outer flags are restored before Process receives the BlockInfo
        /// and the input expressions.
        /// </summary>
        public Traversal Visit(Block block)
        {
            var expressionsIn = new List<IExpression>();

            State state = StoreState();
            // Read before ClearState, which resets both parallel flags.
            var branchParallel = _bInParallelOpen || _bInParallelClosed;

            ClearState();
            // ClearState does not touch _expression, so this is still the expression that flowed
            // into the block.
            var exprIn = _expression;

            // Get the input separator if any
            int? mainInputIndex = block.GetMainInputIndex();

            for (int inIndex = 0; inIndex < block.Inputs.Length; inIndex++)
            {
                Input input = block.Inputs[inIndex];
                // Set on every pass because visiting the previous input may have changed the
                // flags.
                _bInBlockInput = true;
                if (branchParallel)
                {
                    _bInBlockInputInParallel = true;
                }
                if (mainInputIndex.HasValue && mainInputIndex.Value == inIndex)
                {
                    _expression = exprIn;
                }
                else
                {
                    // Non-main inputs start empty; this also drops any EN block data from the
                    // previous input.
                    ClearExpression();
                }
                _lvs.AcceptVisitor(this, input);
                // Whatever the input visit left in _expression, possibly null, becomes that
                // input's entry in the list.
                expressionsIn.Add(Expression);
            }
            // Restored before Process so the block is handled in the context that surrounds it,
            // not in the input context.
            RestoreState(state);

            var blockInfo = new BlockInfo(block, GetId(block));
            Process(blockInfo, expressionsIn);
            return Traversal.Specific;
        }

        /// <summary>
        /// Like the block case, but with a single input; its resulting expression is passed to
        /// Process directly.
        /// </summary>
        public Traversal Visit(StructuredTextBlock structuredTextBlock)
        {
            State state = StoreState();
            var branchParallel = _bInParallelOpen || _bInParallelClosed;

            ClearState();
            _bInBlockInput = true;
            if (branchParallel)
            {
                _bInBlockInputInParallel = true;
            }
            _lvs.AcceptVisitor(this, structuredTextBlock.Input);
            RestoreState(state);

            Process(structuredTextBlock, Expression);
            return Traversal.Specific;
        }

        /// <summary>
        /// Always returns Specific, whatever Process returns.
        /// </summary>
        public Traversal Visit(Input input)
        {
            Process(input);
            return Traversal.Specific;
        }

        public Traversal Visit(Output output)
        {
            return Process(output);
        }

        public Traversal Visit(Jump jump)
        {
            return Process(jump);
        }

        public Traversal Visit(Return ret)
        {
            return Process(ret);
        }

        public Traversal Visit(InVariable inVariable)
        {
            return Process(inVariable);
        }

        public Traversal Visit(OutVariable outVariable)
        {
            return Process(outVariable);
        }

        public Traversal Visit(ParallelOpen parallelOpen)
        {
            return Process(parallelOpen);
        }

        /// <summary>
        /// Chooses one of two strategies. If the parallel and every nested parallel contain only
        /// contacts, each branch starts empty with the incoming expression in
        /// _expressionInParallelClosed, and Process combines the branch results. Otherwise
        /// BeforeVisitTrees and AfterVisitTrees wrap the branch visits. The flags are restored
        /// afterwards, but _expression keeps what the last step left in it.
        /// </summary>
        public Traversal Visit(ParallelClosed parallelClosed)
        {
            // Captured before any branch changes _expression.
            var exprInput = _expression;
            var expressions = new List<IExpression>();

            var pureContacts = PureContacts(parallelClosed);
            State state = StoreState();
            ClearState();

            if (pureContacts)
            {
                // Pure Contacts do not need pin access
                foreach (Sequence branch in parallelClosed.Branches)
                {
                    ClearExpression();
                    _expressionInParallelClosed = exprInput;
                    _bInParallelClosed = true;
                    _lvs.AcceptVisitor(this, branch);
                    expressions.Add(Expression);
                }
                Process(parallelClosed, exprInput, expressions);
                // Reset so elements after the parallel do not see this branch input.
                _expressionInParallelClosed = null;
            }
            else
            {
                BeforeVisitTrees(parallelClosed, exprInput);

                // The value after BeforeVisitTrees is captured once, so every branch restarts from
                // the same expression rather than from the previous branch's result.
                var expr = _expression;
                foreach (Sequence branch in parallelClosed.Branches)
                {
                    _expression = expr; 
                    _bInParallelClosed = true;
                    _lvs.AcceptVisitor(this, branch);
                    expressions.Add(Expression);
                }

                AfterVisitTrees(parallelClosed, expressions);
            }
            RestoreState(state);
            return Traversal.Specific;
        }

        #region Traversal primitives

        /// <summary>
        /// Defaults: the model returns Default; blocks, structured text blocks, inputs and closed
        /// parallels return Specific; every other element returns Stop.
        /// </summary>
        protected virtual Traversal Process(LadderDataModel model) { return Traversal.Default; }

        protected virtual Traversal Process(Network network) { return Traversal.Stop; }

        protected virtual Traversal Process(Sequence sequence) { return Traversal.Stop; }

        protected virtual Traversal Process(Operand operand) { return Traversal.Stop; }

        protected virtual Traversal Process(Contact contact) { return Traversal.Stop; }

        protected virtual Traversal Process(Coil coil) { return Traversal.Stop; }

        protected virtual Traversal Process(BlockInfo bi, IList<IExpression> expressions) { return Traversal.Specific; }

        protected virtual Traversal Process(StructuredTextBlock structuredTextBlock, IExpression expression) { return Traversal.Specific; }

        protected virtual Traversal Process(Input input) { return Traversal.Specific; }

        protected virtual Traversal Process(Output output) { return Traversal.Stop; }

        protected virtual Traversal Process(Jump jump) { return Traversal.Stop; }

        protected virtual Traversal Process(Return ret) { return Traversal.Stop; }

        protected virtual Traversal Process(InVariable inVariable) { return Traversal.Stop; }

        protected virtual Traversal Process(OutVariable outVariable) { return Traversal.Stop; }

        protected virtual Traversal Process(ParallelOpen parallelOpen) { return Traversal.Stop; }

        protected virtual Traversal Process(ParallelClosed parallelClosed, IExpression exprInput, IList<IExpression> expressions) { return Traversal.Specific; }

        /// <summary>
        /// The position id from the identification model; it becomes the Id of BlockInfo.
        /// </summary>
        protected long GetId(object o)
        {
            return _identificationModel.GetPositionId(o);
        }
        #endregion

        #region Expression
        public IExpression Expression
        {
            get { return _expression; }
        }

        /// <summary>
        /// Resets only the expression and the EN block data; the context flags are left alone.
        /// </summary>
        internal void ClearExpression()
        {
            _expression = null;
            _expressionEnBlock = null;
            _expressionEnBlockPin = null;
            _callStatementEnBlock = null;
        }

        /// <summary>
        /// A null expression is stored as the builder's "TRUE" expression, so an empty power flow
        /// becomes a constant true.
        /// </summary>
        internal void SetExpression(IExpression expression)
        {
            _expression = expression != null ? expression : Builder.CreateExpression("TRUE");
        }
        #endregion

        /// <summary>
        /// True when every element is a Contact or a closed parallel whose branches are themselves
        /// pure, checked recursively; an empty sequence counts as pure. Example: contact, then
        /// parallel(contact | contact) gives true; a coil anywhere gives false.
        /// </summary>
        private static bool PureContacts(Sequence sequence)
        {
            return Array.TrueForAll(sequence.Elements, element => { return PureContacts(element); });
        }

        private static bool PureContacts(ILadderElement element)
        {
            if (element is Contact)
            {
                return true;
            }
            var parallelClosed = element as ParallelClosed;
            if (parallelClosed != null)
            {
                return Array.TrueForAll(parallelClosed.Branches, branch => { return PureContacts(branch); });
            }
            return false;
        }

        /// <summary>
        /// A snapshot of exactly the five flags that ClearState resets.
        /// </summary>
        protected State StoreState()
        {
            return new State(_bInBlockInput, _bInParallelOpen, _bInParallelClosed, _bInBlockInputInParallel, _bNextIsSink);
        }

        protected void RestoreState(State state)
        {
            _bInBlockInput = state.InBlockInputStore;
            _bInParallelOpen = state.InParallelOpenStore;
            _bInParallelClosed = state.InParallelClosedStore;
            _bInBlockInputInParallel = state.InBlockInputInParallelStore;
            _bNextIsSink = state.NextIsSink;
        }

        protected void ClearState()
        {
            _bInBlockInput = false;
            _bInParallelOpen = false;
            _bInParallelClosed = false;
            _bInBlockInputInParallel = false;
            _bNextIsSink = false;
        }

        protected bool EnBlockValidUsage
        {
            get
            {
                // This operator requires a sink. Only valid of the next in the network is a sink or this is the last item in a sequence.
                var enBlockValidUsage = _bNextIsSink || _bLastInSequence;

                return enBlockValidUsage;
            }
        }

        /// <summary>
        /// Immutable holder for the saved flags; its properties can only be set by the constructor.
        /// </summary>
        internal sealed class State
        {
            public bool InBlockInputStore { get; private set; }
            public bool InParallelOpenStore { get; private set; }
            public bool InParallelClosedStore { get; private set; }
            public bool InBlockInputInParallelStore { get; private set; }
            public bool NextIsSink { get; private set; }

            public State(bool bInBlockInput, bool bInParallelOpen, bool bInParallelClosed, bool bInBlockInputInParallel, bool bNextIsSink)
            {
                InBlockInputStore = bInBlockInput;
                InParallelOpenStore = bInParallelOpen;
                InParallelClosedStore = bInParallelClosed;
                InBlockInputInParallelStore = bInBlockInputInParallel;
                NextIsSink = bNextIsSink;
            }
        }
    }

    /// <summary>
    /// Built once per visited block from the block and its position id; every value is read from
    /// the block or derived in the constructor.
    /// </summary>
    internal sealed class BlockInfo
    {
        internal Block Block { get; }
        internal string Type { get; }
        internal string TypeRight { get; }
        internal string TypeLeft { get; }
        internal bool En { get; }
        internal bool Eno { get; }
        internal long Id { get; }
        internal CallType CallType { get; }
        internal Input[] Inputs { get; }
        internal Output[] Outputs { get; }
        internal Operand Instance { get; }
        internal bool HasInstance { get; }
        internal int? FunctionOrMethodReturnOutputIndex { get; }
        internal int? MainOutputIndex { get; }
        internal string[] OutputParameterNames { get; }
        internal OutVariable[] OutVariables { get; }
        internal string AccessWith { get; }
        internal IOperatorInformation OperatorInformation { get; }
        internal int FirstOutput { get; }
        internal bool IsEnBlock { get; }
        internal bool DottedType { get; }
        internal KindOfCall KindOfCall { get; }

        public BlockInfo(Block block, long id)
        {
            Block = block;
            Id = id;
            Type = block.BlockType;
            En = block.En;
            Eno = block.Eno;
            Inputs = block.Inputs;
            Outputs = block.Outputs;
            Instance = block.Instance;
            HasInstance = block.HasInstance();
            MainOutputIndex = block.GetMainOutputIndex();
            FunctionOrMethodReturnOutputIndex = block.GetFunctionOrMethodReturnOutputIndex();
            OutputParameterNames = block.GetOutputParameterNames(true);
            OutVariables = block.GetOutVariables();
            // TypeRight is the dotted type split on '.', reduced by QuickLast and trimmed.
            TypeRight = block.BlockType.Split('.').QuickLast().Trim();
            var lastIndex = block.BlockType.LastIndexOf('.');
            // The part before the last dot, so "A.B.C" gives "A.B"; with no dot it is the whole
            // type.
            TypeLeft = lastIndex >= 0 ? block.BlockType.Substring(0, lastIndex) : block.BlockType;
            OperatorInformation = LadderServices.SymbolInformation.GetOperatorInformation(block.BlockType);
            // Must follow HasInstance, Instance and OperatorInformation, which GuessCallType
            // reads.
            KindOfCall = GuessCallType();
            // True only for instance-based calls that are not SUPER^ or THIS^ and whose type
            // contains a dot.
            DottedType =(HasInstance && KindOfCall != KindOfCall.SuperOrThis && lastIndex >= 0);
            if (HasInstance)
            {
                // Instance calls are reached through the instance expression and all other calls
                // through the type name.
                AccessWith = Instance.Expression;
            }
            else
            {
                AccessWith = Type;
            }

            // Output index to start from: 1 when the block has ENO, 0 otherwise.
            FirstOutput = Eno ? 1 : 0;
            // Must follow En, Eno and OperatorInformation, which GetEnBlock reads.
            IsEnBlock = GetEnBlock();
            CallType = block.CallType;
        }

        /// <summary>
        /// The checks run in a fixed order: an instance comes first, with SUPER^ and THIS^ matched
        /// without regard to case, then operator information, and anything else is instance-less.
        /// </summary>
        private KindOfCall GuessCallType()
        {
            if (HasInstance)
            {
                if (Instance.Expression.ToUpperInvariant() == "SUPER^" || Instance.Expression.ToUpperInvariant() == "THIS^")
                {
                    return KindOfCall.SuperOrThis;
                }

                return KindOfCall.InstanceBased;
            }

            if (OperatorInformation != null)
            {
                return KindOfCall.Operator;
            }

            return KindOfCall.InstanceLess;
        }

        /// <summary>
        /// Example: with EN set and no ENO, Sub or Mul gives true, any other operator gives false,
        /// and a non-operator gives true. Without EN, or with ENO, the result is false.
        /// </summary>
        private bool GetEnBlock()
        {
            // EN block operators makes sense only if the box has an EN
            if (!En)
            {
                return false;
            }

            // EN block operators does not make sense if a box has an ENO.
            if (Eno)
            {
                return false;
            }

            var stOperatorInformation = OperatorInformation;

            // if this is no operator then he box could only be a library function with an EN and without an ENO 
            if (stOperatorInformation == null)
            {
                return true;
            }

            // for operators the EN and ENO is only defined for SUB and MUL
            // in case all other operators would set en and have no ENO, then the would also be valid
            if ((stOperatorInformation.Operator != Operator.Sub) && (stOperatorInformation.Operator != Operator.Mul))
            {
                return false;
            }

            return true;
        }
    }
}
