using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

using PELTELOR.ElreVia.Core.LanguageModel;

using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Util;

using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Rule does not make sense for a class implementing a visitor pattern.")] // cannot be any simpler in this case
    internal class ImplementationSnippetProvider : AbstractLanguageModelSnippetProvider
    {
        internal ImplementationSnippetProvider(LanguageModelServiceParams parameters, IIdentificationModel identificationModel, Visitor.ILadderVisitorService lvs) : base(parameters, identificationModel, lvs)
        {
            MonitoringExpressions = new Dictionary<ILadderPath, IExpression>();
            HasErrors = false;
        }

        public bool HasErrors { get; private set; }

        internal IExprementPosition SetPosition(long id)
        {
            return Builder.CreateExprementPosition(id);
        }

        internal IExprementPosition SetPosition(object obj)
        {
            long id = GetId(obj);
            return Builder.CreateExprementPosition(id);
        }

        #region Visitor

        public override PELTELOR.ElreVia.Core.LanguageModel.ISequenceStatement Result
        {
            get { return Res; }
        }

        private void AddStatement(PELTELOR.ElreVia.Core.LanguageModel.IStatement statement)
        {
            Result.AddStatement(statement);
        }

        private bool QuickModel
        {
            get { return (ModelParameters & LanguageModelParams.QuickModel) != 0; }
        }

        public Dictionary<ILadderPath, IExpression> MonitoringExpressions { get; }

        /// <summary>
        /// if the pin expression has an attribute negated, an inverted expression will be created.
        /// </summary>
        /// <param name="expr">The expression containing having the negated attribute</param>
        /// <param name="modifier">The modifier to be checked</param>
        /// <returns>An inversion of expr if negation is true</returns>
        IExpression HandleNegation(IExpression expr, Modifier modifier)
        {
            if (modifier.Negation)
            {
                expr = Builder.CreateNegatedExpression(expr);
            }
            return expr;
        }

        static bool IsIdentifier(string s)
        {
            bool IsIdentStartChar(char c)
            {
                return char.IsLetter(c) || c == '_';
            }

            bool IsIdentContinuationChar(char c)
            {
                return char.IsLetterOrDigit(c) || c == '_';
            }

            // An empty string is never an identifier; otherwise the first char must be a letter or
            // underscore and the rest letters, digits or underscores. Example: "_a1" is true, "1a"
            // is false.
            return
                s.Length > 0 &&
                IsIdentStartChar(s.First()) &&
                s.Skip(1).All(IsIdentContinuationChar);
        }

        #region Process Network

        protected override Visitor.Traversal Process(Network network)
        {
            if (network.OutCommented)
            {
                return Visitor.Traversal.Specific;
            }

            // If there is a network label, create a LABLE-Statement from it.
            if (network.Label.Length > 0)
            {
                string label = network.Label;
                // Only a valid identifier gets the colon that turns it into a label; any other
                // text is parsed as written.
                if (IsIdentifier(label))
                {
                    label += ":";
                }
                // The "{p id}" prefix binds the parsed snippet to the network's position.
                label = $"{{p {GetId(network)}}}{label}";
                ISequenceStatement2 ssLabel = Builder.ParseSTSnippet(label);
                AddStatement(ssLabel);
            }

            // Only networks that contain at least one element shall be handled.
            if (network.Sequence.Elements.Any())
            {
                // If a network shall not create a MAIN ouput value, create a dummy empty expression. 
                // If it's a sequence that is also not expected to create a result, this becomes necessary 
                // since otherwise assignments will be created if the target variable of the network is not empty. 
                _expression = Builder.CreateExpression("TRUE");
                AddMonitoringExpression(network, _expression);
            }

            // Visit all nodes of this network.
            _lvs.AcceptVisitor(this, network.Sequence);

            // If there was an internal implicit variable to receive the network result, create an assignment.
            if (_expression != null)
            {
                Builder.ClearCurrentPosition();
                string stVarName = ImplVarList.GetImplicitVariableName(ObjectName, GetId(network));
                IExpression exprVar = Builder.CreateVariableExpression(stVarName);
                IStatement statement = Builder.CreateAssignmentStatement(exprVar, _expression, Storage.None);
                AddStatement(statement);
                ClearExpression();
            }

            // Last element in network shall be a contact, output variable or call, otherwise issue an warning
            if (network.Sequence.Elements.Any())
            {
                // A trailing contact or input variable leaves its value unused; function blocks
                // for ST are exempt because their result is taken from the network variable.
                ILadderElement last = network.Sequence.Elements.QuickLast();

                if (_ownerObjectType != OwnerObjectType.FunctionBlockForSt &&
                    (last is Contact || last is InVariable))
                {
                    IssueWarning(Resource.LM_Warning_PartOfExressionHasNoEffect, GetId(last));
                }
            }

            return Visitor.Traversal.Specific;
        }

        #endregion

        #region Process Sequence

        protected override Visitor.Traversal Process(Sequence sequence)
        {
            // Save interesting property values.
            int nIndexInSequence = _nIndexInSequence;
            bool bLastInSequence = _bLastInSequence;

            _bLastInSequence = false;

            for (int i = 0; i < sequence.Elements.Length; ++i)
            {
                _nIndexInSequence = i;
                if (i == sequence.Elements.Length - 1)
                {
                    _bLastInSequence = true;
                }

                ILadderElement e = sequence.Elements[i];
                // The short-circuit on _bLastInSequence keeps i + 1 from running past the end of
                // the array.
                _bNextIsSink = !_bLastInSequence && (sequence.Elements[i + 1] is Coil || sequence.Elements[i + 1] is OutVariable);

                _lvs.AcceptVisitor(this, e);
            }

            // The closed-parallel expression takes precedence, so the sequence is monitored with
            // the accumulated AND after the closing.
            if (_expressionInParallelClosed != null)
            {
                AddMonitoringExpression(sequence, _expressionInParallelClosed);
            }
            else if (_expression != null)
            {
                AddMonitoringExpression(sequence, _expression);
            }

            // Restore properties for enclosing sequence.
            _nIndexInSequence = nIndexInSequence;
            _bLastInSequence = bLastInSequence;

            return Visitor.Traversal.Specific;
        }

        #endregion

        protected override Visitor.Traversal Process(Operand operand)
        {
            Trigger(operand);
            // Stop keeps the visitor from descending into the operand again once the trigger is
            // created.
            return Visitor.Traversal.Stop;
        }

        #region process Contact

        protected override Visitor.Traversal Process(Contact contact)
        {
            // _id is set before the trigger because Trigger names its edge variable after _id.
            _id = GetId(contact.Operand);

            SetPosition(_id);
            IExpression operandExpr = Builder.CreateExpression(contact.Operand.Expression);
            Builder.ClearCurrentPosition();

            // handle negation attribute.
            operandExpr = HandleNegation(operandExpr, contact.Operand.Modifier);

            #region Trigger

            // The edge trigger wraps the expression after negation, so the edge is detected on the
            // negated signal.
            operandExpr = Trigger(contact.Operand, operandExpr);

            #endregion

            // check - but load only anyway
            if (contact.Operand.Modifier.Storage != Storage.None)
            {
                IssueError(Resource.LM_Error_StorageNAContacts, _id);
            }

            if (_expression != null)
            {
                // The TRUE literal seeded by Process(Network) is replaced, not combined, so a
                // network starting with contact a produces "a" rather than "TRUE AND a"; the test
                // compares the literal's text.
                if (_expression is ILiteralExpression le && le.ToString() == "TRUE")
                {
                    // optimization - Previous _expression was trivial, so don't combine it with operandExpr
                    _expression = operandExpr;
                }
                else
                {
                    Builder.ClearCurrentPosition();
                    _expression = Builder.CreateOperatorExpression(Operator.And,
                        new List<IExpression> { _expression, operandExpr }
                        );
                }
            }
            else
            {
                // this seems to be the start of a network or parallel branch
                if (_expressionInParallelClosed == null && _nIndexInSequence > 0)
                {
                    IssueError(Resource.LM_Error_ContactUnexpected, _id);
                }
                _expression = operandExpr;
            }

            AddMonitoringExpressionForContact(contact, operandExpr);

            return Visitor.Traversal.Specific;
        }

        #endregion

        #region process Coil
        protected override Visitor.Traversal Process(Coil coil)
        {
            _id = GetId(coil.Operand);

            SetPosition(_id);
            IExpression operandExpr = Builder.CreateExpression(coil.Operand.Expression);
            Builder.ClearCurrentPosition();

            // An EN block's output is pending: the coil is emitted as IF enPin THEN call; coil :=
            // value END_IF, and the pending call runs inside that IF.
            if (_expressionEnBlock != null && _expressionEnBlockPin != null)
            {
                // If _expression is null, use only _expressionEnBlock assigned when the block was processed
                IExpression exprCoil = _expression ?? _expressionEnBlock;

                // handle negation attribute.
                exprCoil = HandleNegation(exprCoil, coil.Operand.Modifier);

                // check - canot be executed conditionally since in environment none of the edges of the pins of e.g. 
                // AND might have occured. (could be used but don't !)
                if (coil.Operand.Modifier.Edge != Edge.None)
                {
                    IssueError(Resource.LM_Error_EdgeDetectionNACoils, _id);
                }

                ISequenceStatement statementSequence = Builder.CreateSequenceStatement();

                SetPosition(_id);
                IStatement statementAssignment = Builder.CreateAssignmentStatement(operandExpr, exprCoil, coil.Operand.Modifier.Storage);
                if (_callStatementEnBlock != null)
                {
                    statementSequence.AddStatement(_callStatementEnBlock);
                }
                statementSequence.AddStatement(statementAssignment);

                Builder.ClearCurrentPosition();
                IStatement statement = Builder.CreateIfStatement(_expressionEnBlockPin, statementSequence);
                AddStatement(statement);

                // The coil is monitored with its own variable, negated as the coil is, not with
                // the value assigned.
                AddMonitoringExpression(coil, HandleNegation(operandExpr, coil.Operand.Modifier));

                ClearExpression();
            }
            else if (_expression != null)
            {
                // If an expression is given in coils assignment, use this as right expression. 
                IExpression exprCoil = _expression;

                // handle negation attribute.
                exprCoil = HandleNegation(exprCoil, coil.Operand.Modifier);

                // check - cannot be executed conditionally since in environment none of the edges of the pins of e.g.
                // AND might have occurred (could be used but don't!)
                if (coil.Operand.Modifier.Edge != Edge.None)
                {
                    IssueError(Resource.LM_Error_EdgeDetectionNACoils, _id);
                }

                SetPosition(_id);
                IStatement statement = Builder.CreateAssignmentStatement(operandExpr, exprCoil, coil.Operand.Modifier.Storage);
                AddStatement(statement);

                AddMonitoringExpression(coil, HandleNegation(operandExpr, coil.Operand.Modifier));

                ClearExpression();
            }

            else if (_expressionInParallelClosed == null && _nIndexInSequence > 0)
            {
                IssueError(Resource.LM_Error_CoilUnexpected, _id);
            }

            // A coil must be the last element; it is reported even if an assignment was already
            // generated.
            if (!_bLastInSequence)
            {
                IssueError(Resource.LM_Error_CoilUnexpected, _id);
            }

            if (_bInParallelClosed)
            {
                IssueError(Resource.LM_Error_CoilInClosedParallel, _id);
            }

            if (_bInBlockInput)
            {
                IssueError(Resource.LM_Error_CoilInBlockInput, _id);
            }

            return Visitor.Traversal.Specific;
        }
        #endregion

        #region process Jump
        protected override Visitor.Traversal Process(Jump jump)
        {
            _id = GetId(jump);

            // With no incoming expression no jump is emitted, but errors are still checked below.
            if (_expression != null)
            {
                IExpression exprJump = _expression;

                // handle negation attribute.
                if (jump.Negation)
                {
                    exprJump = Builder.CreateNegatedExpression(exprJump);
                }

                SetPosition(_id);
                IStatement statement = Builder.CreateJumpStatement(exprJump, jump.Target);
                AddStatement(statement);

                AddMonitoringExpression(jump, exprJump);
                ClearExpression();
            }
            else if (_expressionInParallelClosed == null && _nIndexInSequence > 0)
            {
                IssueError(Resource.LM_Error_JumpUnexpected, _id);
            }

            if (!_bLastInSequence)
            {
                IssueError(Resource.LM_Error_JumpUnexpected, _id);
            }

            if (_bInParallelClosed)
            {
                IssueError(Resource.LM_Error_JumpInClosedParallel, _id);
            }

            if (_bInBlockInput)
            {
                IssueError(Resource.LM_Error_JumpInBlockInput, _id);
            }

            // Stop ends traversal of this sequence after the jump.
            return Visitor.Traversal.Stop;
        }
        #endregion

        #region process Return
        protected override Visitor.Traversal Process(Return ret)
        {
            _id = GetId(ret);

            if (_expression != null)
            {
                IExpression exprRet = _expression;

                // handle negation attribute.
                if (ret.Negation)
                {
                    exprRet = Builder.CreateNegatedExpression(exprRet);
                }

                SetPosition(_id);
                IStatement statement = Builder.CreateReturnStatement(exprRet);
                AddStatement(statement);

                AddMonitoringExpression(ret, exprRet);
                ClearExpression();
            }
            else if (_expressionInParallelClosed == null && _nIndexInSequence > 0)
            {
                IssueError(Resource.LM_Error_ReturnUnexpected, _id);
            }

            if (!_bLastInSequence)
            {
                IssueError(Resource.LM_Error_ReturnUnexpected, _id);
            }

            if (_bInParallelClosed)
            {
                IssueError(Resource.LM_Error_ReturnInClosedParallel, _id);
            }

            if (_bInBlockInput)
            {
                IssueError(Resource.LM_Error_ReturnInBlockInput, _id);
            }

            // Like a jump, a return ends traversal of the sequence.
            return Visitor.Traversal.Stop;
        }
        #endregion

        #region process InVariable
        protected override Visitor.Traversal Process(InVariable inVariable)
        {
            _id = GetId(inVariable.Operand);

            SetPosition(_id);
            // An input variable starts a new expression and discards any earlier one, which is why
            // it must be at index 0.
            _expression = Builder.CreateExpression(inVariable.Operand.Expression);
            Builder.ClearCurrentPosition();

            // handle negation attribute.
            _expression = HandleNegation(_expression, inVariable.Operand.Modifier);

            #region Trigger

            Trigger(inVariable.Operand);

            #endregion

            // The branch check is reached only at index 0, so one input variable yields at most
            // one of these two errors.
            if (_nIndexInSequence != 0)
            {
                IssueError(Resource.LM_Error_InVarMustBeFirst, _id);
            }
            else if (_bInParallelOpen || _bInParallelClosed)
            {
                IssueError(Resource.LM_Error_InVarInBranch, _id);
            }

            if (inVariable.Operand.Modifier.Storage != Storage.None)
            {
                IssueError(Resource.LM_Error_StorageNAInVars, _id);
            }

            AddMonitoringExpression(inVariable, _expression);

            return Visitor.Traversal.Specific;
        }
        #endregion

        #region process OutVariable
        protected override Visitor.Traversal Process(OutVariable outVariable)
        {
            _id = GetId(outVariable.Operand);

            SetPosition(_id);
            IExpression operandExpr = Builder.CreateExpression(outVariable.Operand.Expression);
            Builder.ClearCurrentPosition();

            // Mirrors Process(Coil): a pending EN block wraps the call and the assignment in IF
            // enPin.
            if (_expressionEnBlock != null && _expressionEnBlockPin != null)
            {
                // If _expression is null, use only _expressionEnBlock assigned when the block was processed
                IExpression exprOutVar = _expression ?? _expressionEnBlock;

                // handle negation attribute.
                exprOutVar = HandleNegation(exprOutVar, outVariable.Operand.Modifier);

                // check - schlecht sein zu koennen, da in disem Umgebung eventuell keine der Eingaenge z.B. eines ANDs eine fallender oder steigender Flanke hatte
                if (outVariable.Operand.Modifier.Edge != Edge.None)
                {
                    IssueError(Resource.LM_Error_EdgeDetectionNAOutVars, _id);
                }

                ISequenceStatement statementSequence = Builder.CreateSequenceStatement();

                SetPosition(_id);
                IStatement statementAssignment = Builder.CreateAssignmentStatement(operandExpr, exprOutVar, outVariable.Operand.Modifier.Storage);
                if (_callStatementEnBlock != null)
                {
                    statementSequence.AddStatement(_callStatementEnBlock);
                }
                statementSequence.AddStatement(statementAssignment);

                Builder.ClearCurrentPosition();
                IStatement statement = Builder.CreateIfStatement(_expressionEnBlockPin, statementSequence);
                AddStatement(statement);

                AddMonitoringExpression(outVariable, HandleNegation(operandExpr, outVariable.Operand.Modifier));
                ClearExpression();
            }
            else if (_expression != null)
            {
                // If an expression is given in coils assignment, use this as right expression. 
                IExpression exprOutVar = _expression;

                // handle negation attribute.
                exprOutVar = HandleNegation(exprOutVar, outVariable.Operand.Modifier);

                // check - schlecht sein zu koennen, da in disem Umgebung eventuell keine der Eingaenge z.B. eines ANDs eine fallender oder steigender Flanke hatte
                if (outVariable.Operand.Modifier.Edge != Edge.None)
                {
                    IssueError(Resource.LM_Error_EdgeDetectionNAOutVars, _id);
                }

                SetPosition(_id);
                IStatement statement = Builder.CreateAssignmentStatement(operandExpr, exprOutVar, outVariable.Operand.Modifier.Storage);
                AddStatement(statement);

                AddMonitoringExpression(outVariable, HandleNegation(operandExpr, outVariable.Operand.Modifier));
                ClearExpression();
            }

            else if (_expressionInParallelClosed == null && _nIndexInSequence > 0)
            {
                IssueError(Resource.LM_Error_OutVarUnexpected, _id);
            }

            if (!_bLastInSequence)
            {
                IssueError(Resource.LM_Error_OutVarUnexpected, _id);
            }

            if (_bInParallelClosed)
            {
                IssueError(Resource.LM_Error_OutVarInClosedParallel, _id);
            }

            if (_bInBlockInput)
            {
                IssueError(Resource.LM_Error_OutVarInBlockInput, _id);
            }

            return Visitor.Traversal.Specific;
        }
        #endregion

        #region process Block

        /// <summary>
        /// Process of a block for both operators and user-defined functions and methods
        /// </summary>
        /// <param name="bi">The block info object of the processed block</param>
        /// <param name="expressions">The processed input expressions. The array index 0 may hold EN input expression 
        ///     if an EN pin is available, but it is impossible to check here whether or not an EN pin or EN/ENO offset 
        ///     is available</param>
        /// <returns>Does not evaluate return value</returns>
        protected override Visitor.Traversal Process(BlockInfo bi, IList<IExpression> expressions)
        {
            // Checks run before expressions are changed, so a null at index 0 is reported as an
            // unconnected block.
            CheckBlockForErrors(bi, expressions);

            // fb copy with instance
            ClearExpressionForEmptyInput(bi, expressions);

            // Get EN and ENO expressions only if this block has an or EN/ENO offset
            IExpression exprAtEnPin;
            IExpression exprEn;
            IExpression exprEnEno;
            CreateEnEnoExpressions(bi, expressions, out exprAtEnPin, out exprEn, out exprEnEno);

            // Call operator or function, depending on the stored operator information. Otherwise the regular
            // function call has to be followed
            if (bi.KindOfCall == KindOfCall.Operator)
            {
                Debug.Assert(bi.OperatorInformation != null);

                // Check whether the operator is an reference or super operator, since it needs to be treated
                // differently than other operators - a call statement needs to be created
                if (MayBeCreateStatementForOperator(bi.OperatorInformation))
                {
                    _expression = null;
                    return Visitor.Traversal.Specific;
                }

                CheckOperatorBlockForErrors(bi);

                _expression = ProcessOperator(bi, expressions, exprEn, exprEnEno);
                return Visitor.Traversal.Specific;
            }

            // Create/get call expression with all input and output assignments
            ISequenceStatement statementsAfterCall;
            IStatement statementCall = GetCall(bi, expressions, out statementsAfterCall);

            // Create expressions or statements for the main output (needed for chaining)
            _expression = GetMainOutputExpression(bi, statementCall, exprEn, exprEnEno);

            // return expression for optimization
            if (QuickModel)
            {
                return Visitor.Traversal.Specific;
            }

            #region calling user fbs, functions and methods

            // Check whether there are additional statements to be executed after the call, e. g. for duplicate output
            // parameters or LValue/output variable assignments
            statementCall = AppendAfterCallAssignments(statementCall, statementsAfterCall);

            // Create expressions that indicate empty/missing pin assignments. They produce warnings because they
            // could e. g. be eliminated by a compiler optimization.
            MentionParameterForEmptyPins(bi, expressions);

            // Add the call statement to the result in the case of void functiom calls or enOffsetted function calls
            Builder.ClearCurrentPosition();

            // With EN/ENO the call is guarded by the ENO variable that CreateEnEnoExpressions
            // assigned from the EN pin.
            if (exprEnEno != null)
            {
                statementCall = Builder.CreateIfStatement(exprEnEno, statementCall, true);
            }

            // An EN block's call is held in _callStatementEnBlock and emitted by the following
            // coil or output variable.
            if (!bi.IsEnBlock)
            {
                AddStatement(statementCall);
            }

            // The first condition is implied by the last; this runs only for non-dotted
            // instance-based calls.
            if (bi.KindOfCall != KindOfCall.SuperOrThis && !bi.DottedType && bi.KindOfCall == KindOfCall.InstanceBased)
            {
                // Instance-based
                SetPosition(bi.Id);
                IStatement statement = Builder.CreateTypeAssertionStatement(bi.Instance.Expression, bi.Type, false);
                AddStatement(statement);
            }
            #endregion

            return Visitor.Traversal.Specific;
        }

        protected override Visitor.Traversal Process(StructuredTextBlock structuredTextBlock, IExpression expression)
        {
            long id = GetId(structuredTextBlock);

            Builder.ClearCurrentPosition();
            string stVarEn = ImplVarList.GetImplicitEnEnoVariableName(ObjectName, id);
            IExpression exprVarEn = Builder.CreateVariableExpression(stVarEn);
            // A missing EN input is reported and replaced by FALSE, so the ST body never runs.
            if (expression == null)
            {
                IssueError(Resource.LM_Error_BlockUnexpected, id);
                expression = Builder.CreateExpression("FALSE");
            }

            IStatement enStatement = Builder.CreateAssignmentStatement(exprVarEn, expression, Storage.None);
            AddStatement(enStatement);

            // The body is parsed with the block's position prefix and runs only when the EN
            // variable is true.
            ISequenceStatement stBody = Builder.ParseSTSnippet($"{{p {id}}}" + structuredTextBlock.Code);
            IStatement ifStatement = Builder.CreateIfStatement(exprVarEn, stBody);
            AddStatement(ifStatement);

            Output output = structuredTextBlock.Output;
            exprVarEn = HandleNegation(exprVarEn, output.Pin.Modifier);
            AddMonitoringExpression(output, exprVarEn);

            if (output.OutVariable != null)
            {
                // Create assignment statement with assignment and outvar modifier
                IExpression expressionOutVar = Builder.CreateExpression(structuredTextBlock.Output.OutVariable.Operand.Expression);
                IStatement outVarStatement = Builder.CreateAssignmentStatement(expressionOutVar, exprVarEn, structuredTextBlock.Output.OutVariable.Operand.Modifier.Storage);
                AddStatement(outVarStatement);
                Modifier mod = output.OutVariable.Operand.Modifier;
                AddMonitoringExpression(output.OutVariable, HandleNegation(expressionOutVar, mod));
                ClearExpression();
            }
            else
            {
                // With no output variable the EN value is passed on to the chain, and main-output
                // modifiers are checked.
                ReportMainOutputModifier(id, structuredTextBlock.Output.Pin.Modifier);
                _expression = exprVarEn;
            }
            return Visitor.Traversal.Specific;
        }

        #endregion

        #region Process Input

        protected override Visitor.Traversal Process(Input input)
        {
            Modifier mod = input.Pin.Modifier;

            // Inputs are visited first so negation and the trigger apply to the finished input
            // expression.
            _lvs.AcceptVisitor(this, input.Sequence);

            Builder.ClearCurrentPosition();
            _expression = HandleNegation(_expression, mod);

            Trigger(input, _expression);

            AddMonitoringExpression(input, _expression);

            if (mod.Storage != Storage.None)
            {
                // _id is the last element visited inside the input, so the error points there, not
                // at the pin.
                IssueError(Resource.LM_Error_StorageNABlockInputs, _id);
            }

            return Visitor.Traversal.Specific;
        }

        #endregion

        #region Parallels and Mergences

        protected override Visitor.Traversal Process(ParallelOpen parallelOpen)
        {
            long id = GetId(parallelOpen);

            Builder.ClearCurrentPosition();
            string stVarInEn = ImplVarList.GetImplicitParallelOpenVariableName(ObjectName, id);
            IExpression expressionVarInEn = Builder.CreateVariableExpression(stVarInEn);

            SetPosition(id);
            // Without an incoming expression the branch variable stays unassigned, yet branches
            // are still visited for diagnostics.
            if (_expression != null)
            {
                IStatement statement = Builder.CreateAssignmentStatement(expressionVarInEn, _expression, Storage.None);

                AddStatement(statement);
                AddMonitoringExpression(parallelOpen, expressionVarInEn);
            }
            else
            {
                IssueError(Resource.LM_Error_BranchUnexpected, id);
            }

            // The outer state is saved and cleared so that branch flags and pending EN data do not
            // leak out.
            State stateBefore = StoreState();
            ClearState();

            bool bFirst = true;
            IExpression exprTmpOne = null;

            foreach (Sequence sequence in parallelOpen.Branches)
            {
                // Each branch starts from the shared opening variable, not from the previous
                // branch's result.
                _expression = expressionVarInEn;
                _bInParallelOpen = true;
                _lvs.AcceptVisitor(this, sequence);

                // store result of first branch and clear to be able to process the next branch
                if (bFirst)
                {
                    exprTmpOne = _expression;
                    bFirst = false;
                }
                else if (_expression != null && sequence.Elements.Any())
                {
                    #region branch chaining
                    string stBranchVarName = ImplVarList.GetImplicitVariableName(ObjectName, GetId(sequence));
                    IExpression expressionBranchVar = Builder.CreateVariableExpression(stBranchVarName);
                    IStatement statement = Builder.CreateAssignmentStatement(expressionBranchVar, _expression, Storage.None);
                    AddStatement(statement);
                    ClearExpression();
                    #endregion
                }

                // warning for contact as last element
                if (_ownerObjectType != OwnerObjectType.FunctionBlockForSt && sequence.Elements.Any())
                {
                    Contact cont = sequence.Elements.QuickLast() as Contact;
                    if (cont != null)
                    {
                        IssueWarning(Resource.LM_Warning_ExpressionHasNoEffect, GetId(cont));
                    }
                }
            }

            // The expression of the first branch is the result of this parallel opening section
            _expression = exprTmpOne;
            RestoreState(stateBefore);
            return Visitor.Traversal.Specific;
        }

        protected override Visitor.Traversal Process(ParallelClosed parallelClosed, IExpression exprInput, IList<IExpression> expressions)
        {
            // After an error some branch results may be null; TRUE is used so the OR can still be
            // built.
            if (HasErrors)
            {
                // Issued error avoids calling OR on named expressions
                expressions = expressions.Select(ex => ex ?? Builder.CreateExpression("TRUE")).ToList();
            }

            // OR the given input expressions
            IExpression exprOperator = Builder.CreateOperatorExpression(Operator.Or, expressions.ToList());

            if (exprInput != null)
            {
                if (exprInput is ILiteralExpression le && le.ToString() == "TRUE")
                {
                    // optimization - Previous _expression was trivial, so don't combine it with operandExpr
                    _expression = exprOperator;
                }
                else
                {
                    _expression = Builder.CreateOperatorExpression(Operator.And,
                        new List<IExpression> { exprInput, exprOperator }
                        );
                }
            }
            else
            {
                // this seems to be the start of a network or parallel branch
                if (_nIndexInSequence > 0)
                {
                    IssueError(Resource.LM_Error_BranchUnexpected, GetId(parallelClosed));
                }
                _expression = exprOperator;
            }

            AddMonitoringExpression(parallelClosed, _expression);

            /*
             * If in QuickModel, the monitoring expression of the newly created expression was determined in the
             * subtrees. The expressions of the subtrees should not be used anymore in monitoring and "hidden" by the
             * new expression of the closed parallel; so replace them in the monitoring dictionary.
             */
            if (QuickModel)
            {
                foreach (Sequence branch in parallelClosed.Branches)
                {
                    // Branch results recorded in the subtrees are replaced by the OR result, so
                    // monitoring shows the combined value.
                    ILadderPath path = _identificationModel.GetPath(branch);
                    Debug.Assert(path != null);
                    IExpression expressionToBeReplaced;
                    MonitoringExpressions.TryGetValue(path, out expressionToBeReplaced);
                    Debug.Assert(expressionToBeReplaced != null);
                    ReplaceExpressionsBelow(path, expressionToBeReplaced, _expression);
                }
            }

            return Visitor.Traversal.Specific;
        }

        private void CheckBlockForErrors(BlockInfo bi, IList<IExpression> expressions)
        {
            // A null at index 0 means the first input (often EN) has no connection.
            if (expressions.Any() && expressions[0] == null)
            {
                IssueError(Resource.LM_Error_BlockUnexpected, bi.Id);
            }

            // A block with no inputs cannot consume an incoming expression except as the first
            // element outside branches.
            if (bi.Inputs.Length == 0 && _expression != null)
            {
                if (_nIndexInSequence > 0 || _bInParallelClosed || _bInParallelOpen)
                {
                    IssueError(Resource.LM_Error_BlockUnconnected, bi.Id);
                }
            }


            if (bi.Outputs.Any())
            {
                if (bi.MainOutputIndex == null)
                {
                    IssueError(Resource.LM_Error_InconsistentMissingOutput, bi.Id);
                }
            }

            // With ENO the main output must be pin 0; any other index is reported.
            if (bi.Eno)
            {
                if (bi.MainOutputIndex != null)
                {
                    if (bi.MainOutputIndex != 0)
                    {
                        IssueError(Resource.LM_Error_BlockENOUnconnected, bi.Id);
                    }
                }
            }

            // At most one output may be without an output variable, because only one value can
            // continue the chain.
            if (bi.Outputs.Count(output => output.OutVariable == null) > 1)
            {
                IssueError(Resource.LM_Error_InconsistentMultipleOutputs, bi.Id);
            }

            if (bi.OperatorInformation != null && bi.HasInstance)
            {
                IssueError(Resource.LM_Error_UnexpectedInstance, bi.Id);
            }
        }

        private void CheckOperatorBlockForErrors(BlockInfo bi)
        {
            // An operator needs an output at FirstOutput; otherwise it has no result pin.
            if (bi.FirstOutput >= bi.Outputs.Length)
            {
                IssueError(Resource.LM_Error_InconsistentMissingOutput, bi.Id);
            }

            // Operators allow one output, or two when ENO takes the first.
            if (bi.Outputs.Length > (bi.Eno ? 2 : 1))
            {
                IssueError(string.Format(Resource.LM_Error_TooManyOperatorOutputs, bi.Type, bi.Outputs.Length, bi.Eno ? 2 : 1), bi.Id);
            }
        }

        // fb copy with instance
        private void ClearExpressionForEmptyInput(BlockInfo bi, IList<IExpression> expressions)
        {
            bool IsEmptyInputSequence(Input input)
            {
                // An input is empty only when its sequence is a single input variable whose
                // expression is the empty string.
                if (input.Sequence.Elements.Length == 1)
                {
                    InVariable iv = input.Sequence.Elements[0] as InVariable;
                    if (iv != null)
                    {
                        return iv.Operand.Expression == string.Empty;
                    }
                }
                return false;
            }

            if (!bi.HasInstance)
            {
                // function, operator or method
                return;
            }

            for (int nInput = 0; nInput < bi.Inputs.Length; nInput++)
            {
                if (IsEmptyInputSequence(bi.Inputs[nInput]))
                {
                    // FB instance with an empty input: the parameter is left out of the call
                    expressions[nInput] = null;
                }
            }
        }

        // fb copy with instance

        /// <summary>
        /// Generates for an instance call expressions of form e1.scale; e2.inMin; ... if a parameter expression is
        /// missing (since it is unconnected, an incomplete contact or a multi-output parameter occurs several times)
        /// </summary>
        /// <remarks>This would generate an error in Compiler ClassifiedCode expressions
        /// <code>(Ladder(Contact(??MissingOperand??), Contact(??MissingOperand??), ...), ""{264} Contact(??MissingOperand??);  Contact(??MissingOperand??);..."")</code>
        /// </remarks>
        /// <param name="bi"></param>
        /// <param name="expressions"></param>
        private void MentionParameterForEmptyPins(BlockInfo bi, IList<IExpression> expressions)
        {
            if (!bi.HasInstance)
            {
                return;
            }

            List<IStatement> pragmaBlock = new List<IStatement>();

            // En can be ignored: For an ST block, expressions[0] is always the name of the instance, not EN.
            for (int n = bi.En ? 1 : 0; n < expressions.Count; n++)
            {
                IExpression ex = expressions[n];
                if (ex == null)
                {
                    Input input = bi.Inputs[n];
                    Builder.ClearCurrentPosition();
                    IExpression exprMissing = Builder.CreateCompoAccessExpression(bi.AccessWith, input.Pin.Name);

                    SetPosition(input);
                    pragmaBlock.Add(Builder.CreateExpressionStatement(exprMissing));
                }
            }

            for (int i = bi.FirstOutput; i < bi.Outputs.Length; ++i)
            {
                Output output = bi.Outputs[i];
                if (bi.MainOutputIndex != null)
                {
                    // Non-main outputs wired to an empty output variable are mentioned too, so
                    // that pin is referenced even without a target.
                    if (bi.MainOutputIndex != i && output.OutVariable != null && output.OutVariable.Operand.Expression == string.Empty)
                    {
                        Builder.ClearCurrentPosition();
                        IExpression exprMissing = Builder.CreateCompoAccessExpression(bi.AccessWith, output.Pin.Name);

                        SetPosition(output);
                        pragmaBlock.Add(Builder.CreateExpressionStatement(exprMissing));
                    }
                }
            }

            if (pragmaBlock.Any())
            {
                AddStatement(Builder.CreatePragmaStatement("warning disable C0139"));
                pragmaBlock.ForEach((IStatement s) => { AddStatement(s); });
                AddStatement(Builder.CreatePragmaStatement("warning restore C0139"));
            }
        }

        /// <summary>
        /// Create the language model statement for calling the function or method of a block.
        /// If this function returns a CallStatement when it is added as a statement to the list of statements to be
        /// returned as the result of this visitor, the Compiler ClassifiedCode gets
        /// <code>switch(localA.scale,e7.inMin)</code>
        /// This does not get accepted by the Visitor as a Network result, so it has to be ended with an Assignment to be added as a statement.
        /// If it ends Compiler Call Expression, when it is used as the Normal Expression, it gets
        /// <code>(localA.scale,e7.inMin)</code>
        /// This is also not accepted by the Visitor as a Network result, so it has to be an Assignment Expression
        /// </summary>
        private IStatement GetCall(BlockInfo bi, IList<IExpression> expressions, out ISequenceStatement afterCallAssignments)
        {
            string stAccessWith = bi.AccessWith;

            // There are APPLICATIONS which create a block like "xb.NOT" and have already set accessWith correctly like
            // "m_EBus.NOT" - in ladder model, this is not foreseen, so it has to be calculated here
            if (bi.KindOfCall == KindOfCall.InstanceBased && bi.Type.IndexOf(".") >= 0)
            {
                // For instance-based calls by default, KindOfCall.InstanceBased, if the FB type (without instance name) is dotted (i. e. stLeft.type = "m_EBus.NOT").
                // Since in this case a Compiler statement of the form
                // IF (xb<>NULL) AND (xb.__ISA__(m_EBus.NOT)) THEN (xb.m_EBus.Not(...))
                // is generated, the __ISA__() type check returns false, so to also execute the function, in
                // addition
                // IF (xb<>NULL) THEN (xb.m_EBus.Not(...))
                // is executed by this code
                if (bi.TypeRight != null)
                {
                    stAccessWith = stAccessWith + "." + bi.TypeRight;
                }
            }
            // Like above, but for KindOfCall.SuperOrThis
            else if (bi.KindOfCall == KindOfCall.SuperOrThis && bi.TypeRight != null)
            {
                stAccessWith = stAccessWith + "." + bi.TypeRight;
            }

            // Get the function, method or FB input assignments
            List<IAssignmentExpression> inputAssignments = GetInputAssignments(bi, expressions);

            /* Get the function, method or FB outputs. If a parameter occurs several times (as an multi-output parameter), there
             * is a temporary variable created for it which afterwards has to be copied to the other variables
             */
            List<IAssignmentExpression> outputAssignments = GetOutputAssignments(bi, out afterCallAssignments);

            // create call expression
            if (bi.HasInstance)
            {
                SetPosition(bi.Instance);
            }
            else
            {
                SetPosition(bi.Id);
            }

            // HANDLE dotted types here
            if (bi.DottedType)
            {
                return GetCallStatementForDottedType(bi, inputAssignments, outputAssignments);
            }

            ICallExpression2 callExpr = Builder.CreateCallExpression(null, false, stAccessWith, inputAssignments, outputAssignments);

            Builder.ClearCurrentPosition();
            return Builder.CreateCallStatement(callExpr);
        }

        /* Reaching this function means a function or FB method call with type assertion via a kind of reference that
         * is not clear to compile-time, which is detected with the help of cast/ISA functions
         */
        private IStatement GetCallStatementForDottedType(BlockInfo bi, List<IAssignmentExpression> inputAssignments, List<IAssignmentExpression> outputAssignments)
        {
            Debug.Assert(bi.Instance.Expression != string.Empty);
            Debug.Assert(bi.TypeRight != string.Empty);

            // Left-Type Access with instance
            string stAccessType = bi.Instance.Expression;
            string stAccessInterface = bi.Instance.Expression + "." + bi.TypeRight;

            // Both calls share the same assignment lists, one addressed through the instance and
            // one through the instance plus TypeRight.
            IStatement callLeftFirstStatement = Builder.CreateCallStatement(Builder.CreateCallExpression(null, false, stAccessType, inputAssignments, outputAssignments));
            IStatement callLeftSecondStatement = Builder.CreateCallStatement(Builder.CreateCallExpression(null, false, stAccessInterface, inputAssignments, outputAssignments));

            #region call with type assertion
            // base case: block could be FB or function or method call

            ISequenceStatement2 ssCallFirst = Builder.CreateSequenceStatement() as ISequenceStatement2;

            // call with type left assertion to check whether
            // the left hand declared type of the expression has actual at runtime a method or
            // a function block of the writing type
            ssCallFirst.AddStatement(callLeftFirstStatement);

            // then make the call using the right (actual) type
            ISequenceStatement2 ssCallSecond = Builder.CreateSequenceStatement() as ISequenceStatement2;
            ssCallSecond.AddStatement(callLeftSecondStatement);

            SetPosition(bi.Id);
            IStatement typeAssertionStatement = Builder.CreateTypeAssertionStatement(bi.Instance.Expression, bi.TypeLeft, true);
            ssCallSecond.AddStatement(typeAssertionStatement);

            // Typed FB and method calls always use the interface path checked against TypeLeft.
            if (bi.CallType == CallType.FunctionBlockWithType || bi.CallType == CallType.MethodWithType)
            {
                return ssCallSecond;
            }

            if (bi.CallType == CallType.FunctionBlockWithoutType)
            {
                SetPosition(bi.Id);
                IStatement typeAssertionStatement2 = Builder.CreateTypeAssertionStatement(bi.Instance.Expression, bi.Type, true);

                ((ISequenceStatement)ssCallFirst).AddStatement(typeAssertionStatement2);

                return ssCallFirst;
            }
            #endregion

            // Remaining call types choose a sequence at compile time by whether the instance has
            // bi.Type.
            IExpression expHasType = Builder.CreateHasTypeExpression(bi.Instance.Expression, bi.Type);
            return Builder.CreatePragmaIfStatement(expHasType, ssCallFirst, ssCallSecond);
        }

        private IExpression GetMainOutputExpression(BlockInfo bi, IStatement statementCall, IExpression exprEn, IExpression exprEnEno)
        {
            int? nMain = bi.MainOutputIndex;
            // Without a main output there is nothing to chain, so null is returned.
            if (nMain == null)
            {
                return null;
            }

            IExpression exprMainOutput;
            Modifier modifierMainOutput = bi.Outputs[nMain.Value].Pin.Modifier;
            SetPosition(bi.Outputs[nMain.Value]);
            exprMainOutput = CreateExpressionForOutput(bi, exprEnEno, nMain.Value);

            /* For "conditional" function calls with EN/ENO offset, create an if statement which copies the result to the
             * expression containing the result only if the call is made. If there is a specialized ENO output, this
             * variable can be left as the main result, otherwise - if there it the EN output where the call may also
             * be skipped - the EN output of the block must be used as the result of the function call snippet
             */
            if (exprEnEno != null)
            {
                exprMainOutput = exprEnEno;
            }
            else if (exprEn != null)
            {
                // At the end of a sequence an instance-less EN call is emitted at once, guarded by
                // EN.
                if (_bLastInSequence)
                {
                    if (bi.KindOfCall == KindOfCall.InstanceLess)
                    {
                        // function block instance calls need nothing like this since the call was already made
                        // conditionally when the statement was created
                        IStatement statement = Builder.CreateIfStatement(exprEn, statementCall);
                        AddStatement(statement);
                    }
                }
                else if (EnBlockValidUsage)
                {
                    _expressionEnBlock = HandleNegation(exprMainOutput, modifierMainOutput);
                    _expressionEnBlockPin = exprEn;
                    _callStatementEnBlock = statementCall;
                    // No value is chained; the sink takes _expressionEnBlock instead.
                    exprMainOutput = null;
                }
                else
                {
                    IStatement statement = Builder.CreateIfStatement(exprEn, statementCall);
                    AddStatement(statement);
                    IssueError(Resource.LM_Error_BlockRequiresEnoPin, bi.Id);
                }
            }

            exprMainOutput = HandleNegation(exprMainOutput, modifierMainOutput);

            // The monitoring expression is only relevant if exprEnEno is != null
            // Otherwise, the monitoring expression would just overwrite the monitoring expression of the last 
            // unintentionally positioned element that the position of the main output is poiting to
            if (exprEnEno != null)
            {
                AddMonitoringExpression(bi.Outputs[nMain.Value], exprMainOutput);
            }

            ReportMainOutputModifier(bi.Id, modifierMainOutput);
            return exprMainOutput;
        }

        private IExpression CreateExpressionForOutput(BlockInfo bi, IExpression exprEnEno, int index)
        {
            Builder.ClearCurrentPosition();
            string stVarName;

            // Output 0 of an EN/ENO block reads the ENO variable, which holds the call result.
            if (exprEnEno != null && index == 0)
            {
                // use variable of the pin received from the result of the function call
                stVarName = ImplVarList.GetImplicitEnEnoVariableName(ObjectName, bi.Id);
            }
            else
            {
                // use dedicated variable for this output pin
                long idOut = GetId(bi.Outputs[index]);
                stVarName = ImplVarList.GetImplicitVariableName(ObjectName, idOut);
            }
            return Builder.CreateVariableExpression(stVarName);
        }

        /// <summary>
        /// Gets the multi-output assignments for a FC, function, method or FB call with inline instance instantiation.
        /// If a parameter output occurs more than once, only one of the occurences can be used by Compiler as a real
        /// multi-output parameter. Therefore, for each occurence but one, a temporary variable has to be used, and
        /// copy assignments have to be added after the block call.
        /// </summary>
        /// <param name="bi">Block to be visited</param>
        /// <param name="afterCallAssignments">Statement list to be added in the case that the function, method or FB has multi-output parameters</param>
        /// <returns></returns>
        private List<IAssignmentExpression> GetOutputAssignments(BlockInfo bi, out ISequenceStatement afterCallAssignments)
        {
            List<IAssignmentExpression> assignments = new List<IAssignmentExpression>();
            Builder.ClearCurrentPosition();
            afterCallAssignments = Builder.CreateSequenceStatement();

            // Create expressions for all outputs
            for (int index = bi.FirstOutput; index < bi.Outputs.Length; index++)
            {
                IStatement assignment;
                IAssignmentExpression expression = GetOutputAssignmentExpression(bi, null, index, out assignment);
                if (expression != null)
                {
                    assignments.Add(expression);
                }

                if (assignment != null)
                {
                    afterCallAssignments.AddStatement(assignment);
                }
            }

            return assignments;
        }

        private IAssignmentExpression GetOutputAssignmentExpression(BlockInfo bi, IExpression exprEnEno, int index, out IStatement afterCallAssignment)
        {
            afterCallAssignment = null;

            // Get the expression that describes the output variable (null if output does not map to output variable)
            Modifier outVarModifier;
            IExpression exprLValue = GetLValueExpression(bi, index, out outVarModifier);

            IExpression exprRValue = CreateExpressionForOutput(bi, exprEnEno, index);

            SetPosition(bi.Outputs[index]);

            string outputParameterName = bi.OutputParameterNames[index];
            if (outputParameterName == string.Empty)
            {
                // A nameless return output takes TypeRight as its parameter name.
                int? index2 = bi.FunctionOrMethodReturnOutputIndex;
                if (index2 != null && index2 == index)
                {
                    // function or method return output parameter: Parameter name is last part of method name
                    outputParameterName = bi.TypeRight;
                }
            }

            IExpression exprLeft = Builder.CreateVariableExpression(outputParameterName);
            Builder.ClearCurrentPosition();
            IAssignmentExpression assignment = Builder.CreateAssignmentExpression(exprLeft, exprRValue, false);

            Modifier pinModifier = bi.Outputs[index].Pin.Modifier;
            // Negations are applied in order: pin first, then output variable.
            exprRValue = HandleNegation(exprRValue, pinModifier);

            // check whether output pin has indicated a edge
            if (pinModifier.Edge != Edge.None)
            {
                IssueError(Resource.LM_Error_EdgeDetectionNABlockOutput, bi.Id);
            }

            AddMonitoringExpression(bi.Outputs[index], exprRValue);

            exprRValue = HandleNegation(exprRValue, outVarModifier);

            if (exprLValue != null)
            {
                /* If an output pin is connected to an output variable, use the out pin edge/negation, in and out var storage type
                 * to create the assignment statement from the call
                 */
                SetPosition(exprLValue.Position.Position);
                // Storage merges pin and output-variable modifiers; a conflict is reported.
                Storage storageModifier = GetStorageModifier(outVarModifier, pinModifier, GetId(bi.Outputs[index]));
                afterCallAssignment = Builder.CreateAssignmentStatement(exprLValue, exprRValue, storageModifier);

                AddMonitoringExpression(bi.OutVariables[index], HandleNegation(exprLValue, outVarModifier));

                return assignment;
            }

            // add monitor for blockoutpin (overridden by assign/call expression)
            if (bi.OutVariables[index] != null)
            {
                AddMonitoringExpression(bi.OutVariables[index], exprRValue);
            }

            return assignment;
        }

        /// <summary>
        /// One None side defers to the other; equal values pass; differing non-None values give an
        /// error and None.
        /// </summary>
        private Storage GetStorageModifier(Modifier modifierOutVar, Modifier modifierPin, long pos)
        {
            Storage storageOutVar = Storage.None;
            if (modifierPin.Storage != Storage.None && modifierOutVar.Storage == Storage.None)
            {
                storageOutVar = modifierPin.Storage;
            }
            else if (modifierPin.Storage == Storage.None && modifierOutVar.Storage != Storage.None)
            {
                storageOutVar = modifierOutVar.Storage;
            }
            else if (modifierPin.Storage == modifierOutVar.Storage)
            {
                storageOutVar = modifierPin.Storage;
            }
            else
            {
                IssueError(Resource.LM_Error_StorageDifferent, pos);
            }
            return storageOutVar;
        }

        private List<IAssignmentExpression> GetInputAssignments(BlockInfo bi, IList<IExpression> exprInputs)
        {
            var assignments = new List<IAssignmentExpression>();

            List<string> parameterNames = bi.Inputs.Select(p => p.Pin.Name).ToList();
            for (int index = bi.En ? 1 : 0; index < bi.Inputs.Length; index++)
            {
                // Check this because FBs contain not expressions at input 0. Else they do.
                if (exprInputs[index] != null)
                {
                    IExpression exprParam = exprInputs[index];
                    SetPosition(bi.Inputs[index]);

                    // Generate "paramaterName := exprParam;" and add it to the assignments list
                    IExpression exprLeft = Builder.CreateVariableExpression(parameterNames[index]);
                    IAssignmentExpression assignment = Builder.CreateAssignmentExpression(exprLeft, exprParam, false);
                    assignments.Add(assignment);
                }
            }
            return assignments;
        }

        private IExpression GetLValueExpression(BlockInfo bi, int i, out Modifier outVarModifier)
        {
            string stLValue = string.Empty;
            outVarModifier = Modifier.None;

            #region Output variables of non-main outputs
            OutVariable[] outVariables = bi.OutVariables;
            // Only non-main outputs map to an output variable; the main output flows through the
            // chain.
            if (bi.MainOutputIndex != null && i != bi.MainOutputIndex)
            {
                // Functoin block accesses
                if (outVariables[i] != null)
                {
                    SetPosition(outVariables[i].Operand);
                    stLValue = outVariables[i].Operand.Expression;
                    outVarModifier = outVariables[i].Operand.Modifier;
                }
            }
            #endregion

            if (!String.IsNullOrEmpty(stLValue))
            {
                return Builder.CreateExpression(stLValue);
            }

            return null;
        }

        /// <summary>
        /// Checks whether an operator is a reference/super operator. In such a case a call statement is created which
        /// has a fixed string as its call name. This statement is directly added to the Result statement sequence.
        /// </summary>
        /// <param name="opInfo">OperatorInformation object describing the operator</param>
        /// <returns>True if the operator is a reference/super operator for which no call statement must be created</returns>
        private bool MayBeCreateStatementForOperator(IOperatorInformation opInfo)
        {
            Operator op = opInfo.Operator;

            // Create expressions for super or reference outputs
            IStatement statement = null;
            bool bReturnValue = false;

            if (op == Operator.Super)
            {
                // SUPER^ and THIS^ are emitted as bare calls with no assignments.
                ICallExpression2 expr = Builder.CreateCallExpression(null, false, "SUPER^", null, null);
                statement = Builder.CreateCallStatement(expr);
                bReturnValue = true;
            }
            else if (op == Operator.This)
            {
                ICallExpression2 expr = Builder.CreateCallExpression(null, false, "THIS^", null, null);
                statement = Builder.CreateCallStatement(expr);
                bReturnValue = true;
            }

            if (statement != null)
            {
                AddStatement(statement);
            }

            return bReturnValue;
        }

        /// <summary>
        /// Process an operator block
        /// </summary>
        /// <param name="bi">The block info object of the block to be visited</param>
        /// <param name="expressions">The pin input expressions of the block</param>
        /// <param name="exprEn">The expression put on the EN input pin. Is null if the block has an EN/ENO-Offset</param>
        /// <param name="exprEnEno">The expression assigned the EN/ENO-Offset result variable</param>
        /// <returns>The resulting result expression used by visitor networks</returns>
        private IExpression ProcessOperator(BlockInfo bi, IList<IExpression> expressions, IExpression exprEn, IExpression exprEnEno)
        {
            SetPosition(bi.Id);

            IOperatorInformation opInfo = bi.OperatorInformation;

            int iFirstInput = bi.En ? 1 : 0;
            // Inputs are taken after EN, so EN is never an operand.
            List<IExpression> exprInputs2 = expressions.Skip(iFirstInput).ToList();
            string stOperator = bi.Type.ToUpperInvariant();

            // Report too few/many operator parameters
            ReportOperatorPins(opInfo, bi.Id, stOperator, exprInputs2);

            // Create the expression with operator desribed by opInfo (including its pin inputs) here
            IExpression exprOperator;

            if (opInfo.Operator == Operator.ConversionOperator)
            {
                // Conversions use only the first input; ConversionByModifier passes it through
                // unchanged.
                exprOperator = Builder.CreateConversionExpression(opInfo.From, opInfo.To, exprInputs2[0]);
            }
            else if (opInfo.Operator == Operator.ConversionByModifier)
            {
                exprOperator = exprInputs2[0];
            }
            else
            {
                exprOperator = Builder.CreateOperatorExpression(opInfo.Operator, exprInputs2);
            }

            if (exprEn != null)
            {
                // A comparison with EN becomes EN AND comparison, so no EN handling remains.
                if (opInfo.IsComparisonOperator)
                {
                    // Create A && (comparison, e. g. GT(B, C)
                    List<IExpression> exprs = new List<IExpression>(2) { exprEn, exprOperator };
                    exprOperator = Builder.CreateOperatorExpression(Operator.And, exprs);
                    exprEn = null;
                }
                else if (bi.IsEnBlock)
                {
                    // An EN operator is allowed only where EnBlockValidUsage holds; EN is kept for
                    // a later sink.
                    if (!EnBlockValidUsage)
                    {
                        IssueError(string.Format(Resource.LM_Error_EnWithoutEno, "EN", stOperator), bi.Id);
                    }
                }
                else
                {
                    IssueError(string.Format(Resource.LM_Error_EnWithoutEno, "EN", stOperator), bi.Id);
                    // EN is dropped after the error so the operator result still chains.
                    exprEn = null;
                }
            }

            exprOperator = ProcessOperator_HandleEffectiveOutput(bi, exprOperator, exprEn, exprEnEno);

            if (bi.Outputs.Any())
            {
                Modifier modifier = bi.Outputs[0].Pin.Modifier;
                if (modifier.Negation)
                {
                    SetPosition(bi.Outputs[0]);
                }
                // Negation is applied only to a non-null exprEnEno; a null exprEnEno lets
                // exprOperator return.
                exprEnEno = exprEnEno != null ? HandleNegation(exprEnEno, modifier) : null;
                ReportMainOutputModifier(bi.Id, modifier);
            }

            return exprEnEno ?? exprOperator;
        }

        /// <summary>
        /// Checks the operator for the correct number of pins
        /// </summary>
        /// <param name="opInfo">The operator information of the opertaor to be checked</param>
        /// <param name="id">The position of the operator to be checked</param>
        /// <param name="stOperator">The name of the operator to be checked</param>
        /// <param name="exprInputs2">The expressions of all inpt pins of the operator</param>
        private void ReportOperatorPins(IOperatorInformation opInfo, long id, string stOperator, IList<IExpression> exprInputs2)
        {
            if (exprInputs2.Count < opInfo.MinInputPinCount)
            {
                IssueError(string.Format(Resource.LM_Error_TooFewOperatorInputs, stOperator, exprInputs2.Count, opInfo.MinInputPinCount), id);
            }
            if (exprInputs2.Count > opInfo.MaxInputPinCount)
            {
                IssueError(string.Format(Resource.LM_Error_TooManyOperatorInputs, stOperator, exprInputs2.Count, opInfo.MaxInputPinCount), id);
            }
        }

        /// <summary>
        /// Reports and issues an error when a main output has modifiers
        /// </summary>
        /// <param name="id">The id of the block of which the output shall be checked</param>
        /// <param name="modifier">A modifier to be checked</param>
        private void ReportMainOutputModifier(long id, Modifier modifier)
        {
            // CHECK STORAGE !!!
            if (modifier.Storage != Storage.None)
            {
                IssueError(Resource.LM_Error_StorageNABlockMainOutput, id);
            }

            // check - cannot be executed conditionally since in environment none of the edges of the pins of e.g. AND
            // might have occured (could be used but don't!)
            if (modifier.Edge != Edge.None)
            {
                IssueError(Resource.LM_Error_EdgeDetectionNABlockOutput, id);
            }
        }

        private IExpression ProcessOperator_HandleEffectiveOutput(BlockInfo bi, IExpression exprOperator, IExpression exprEn, IExpression exprEnEno)
        {
            // Without an effective output the operator's expression is returned unchanged.
            if (bi.FirstOutput >= bi.Outputs.Length)
            {
                return exprOperator;
            }

            Output output = bi.Outputs[bi.FirstOutput];
            SetPosition(GetId(output));

            // handle negation attribute.
            exprOperator = HandleNegation(exprOperator, output.Pin.Modifier);

            // check - cannot be executed conditionally since in environment none of the edges of the pins of e.g. AND
            // might have occured (could be used but don't!)
            if (output.Pin.Modifier.Edge != Edge.None)
            {
                IssueError(Resource.LM_Error_EdgeDetectionNABlockOutput, bi.Id);
            }

            IExpression exprOperatorOutput;
            string stVarOutputName;
            Modifier modifierOutVar = Modifier.None;
            if (output.OutVariable != null)
            {
                stVarOutputName = output.OutVariable.Operand.Expression;
                modifierOutVar = output.OutVariable.Operand.Modifier;
                SetPosition(GetId(output.OutVariable.Operand));
                exprOperatorOutput = Builder.CreateExpression(stVarOutputName);
            }
            else
            {
                // A dangling output is stored in the block's implicit variable.
                stVarOutputName = ImplVarList.GetImplicitVariableName(ObjectName, bi.Id);

                exprOperatorOutput = Builder.CreateVariableExpression(stVarOutputName);
            }

            if (exprEnEno != null)
            {
                AddMonitoringExpression(bi.Outputs[0], HandleNegation(exprEnEno, bi.Outputs[0].Pin.Modifier));
                if (output.OutVariable != null)
                {
                    AddMonitoringExpression(output.OutVariable, HandleNegation(exprOperatorOutput, modifierOutVar));
                }
            }
            else
            {
                AddMonitoringExpression(bi.Outputs[0], exprOperator);
            }

            exprOperator = ProcessOperator_HandleEPins(bi, exprOperator, exprEn, exprEnEno, exprOperatorOutput);

            return exprOperator;
        }

        private IExpression ProcessOperator_HandleEPins(BlockInfo bi, IExpression exprOperator, IExpression exprEn, IExpression exprEnEno, IExpression exprOperatorOutput)
        {
            Output output = bi.Outputs[bi.FirstOutput];
            Modifier modifierOutVar = Modifier.None;

            if (output.OutVariable != null)
            {
                modifierOutVar = output.OutVariable.Operand.Modifier;
            }

            // Create the EN/ENO expressions
            # region createEnEnoExpressions
            if (exprEnEno != null)
            {
                // With ENO the result is assigned only when ENO is set.
                IStatement statement = Builder.CreateAssignmentStatement(exprOperatorOutput, HandleNegation(exprOperator, modifierOutVar),
                     bi.Outputs[bi.FirstOutput].Pin.Modifier.Storage);
                Builder.ClearCurrentPosition();
                IStatement statement2 = Builder.CreateIfStatement(exprEnEno, statement);
                AddStatement(statement2);
            }

            if (exprEn != null)
            {
                if (_bLastInSequence)
                {
                    // lonely operator within this network
                    if (bi.OperatorInformation.Operator == Operator.ConversionOperator || bi.OperatorInformation.Operator == Operator.ConversionByModifier)
                    {
                        // but is a conversion operator, so create an IFstatement from it
                        IStatement statement = Builder.CreateAssignmentStatement(exprOperatorOutput, HandleNegation(exprOperator, modifierOutVar),
                                bi.Outputs[bi.FirstOutput].Pin.Modifier.Storage);
                        IStatement statement2 = Builder.CreateIfStatement(exprEn, statement);
                        AddStatement(statement2);
                        exprOperator = exprOperatorOutput;
                    }
                }
                else
                {
                    // preserve this expression for the next element
                    _expressionEnBlock = HandleNegation(exprOperator, modifierOutVar);
                    _expressionEnBlockPin = exprEn;
                    _callStatementEnBlock = null;

                    // if sink, then mainoutput must not be evaluated
                    if (_bNextIsSink)
                    {
                        exprOperator = null;
                    }
                }
            }
            # endregion
            return exprOperator;
        }

        private void CreateEnEnoExpressions(BlockInfo bi, IList<IExpression> expressions, out IExpression exprAtEnPin, out IExpression exprEn, out IExpression exprEnEno)
        {
            exprAtEnPin = null;
            exprEn = null;
            exprEnEno = null;
            if (bi.En)
            {
                Builder.ClearCurrentPosition();
                exprAtEnPin = expressions[0];

                if (bi.Eno)
                {
                    // use the variable of the enable return value directly
                    exprEnEno = Builder.CreateVariableExpression(
                        ImplVarList.GetImplicitEnEnoVariableName(ObjectName, bi.Id));
                }
                else if (bi.IsEnBlock)
                {
                    // create an variable  storage for conditionally creating the call in sequence
                    exprEn = Builder.CreateVariableExpression(
                        ImplVarList.GetImplicitEnVariableName(ObjectName, bi.Id));
                }
                else
                {
                    // Plain EN with no ENO or EN block: the EN expression is used as is and no
                    // variable is assigned.
                    exprEn = expressions[0];
                    return; //no enable statement
                }

                // the en input expression must be copied to the variable
                // (which is semantically seen positioned at the block)
                IExpression exprEnTmp = exprEnEno ?? exprEn;
                // A null EN pin leaves the variable unassigned; edge-modified pins keep the
                // current position.
                if (exprAtEnPin != null && exprEnTmp != null)
                {
                    if (bi.Inputs[0].Pin.Modifier.Edge == Edge.None)
                    {
                        SetPosition(bi.Inputs[0]);
                    }
                    IStatement statement = Builder.CreateAssignmentStatement(exprEnTmp, exprAtEnPin, Storage.None);
                    AddStatement(statement);
                }
            }
        }
        private void IssueError(string stErrorText, long pos)
        {
            // HasErrors is permanent for this provider and makes later ORs replace null operands
            // with TRUE.
            HasErrors = true;
            SetPosition(pos);
            IStatement statement = Builder.CreateErrorStatement(stErrorText);
            Result.AddStatement(statement);
        }


        private void IssueWarning(string stWarningText, long pos)
        {
            SetPosition(pos);
            IStatement statement = Builder.CreateWarningStatement(stWarningText);
            Result.AddStatement(statement);
        }



        private IStatement AppendAfterCallAssignments(IStatement statementCall, ISequenceStatement afterCallAssignments)
        {
            if (afterCallAssignments.Statements.Any())
            {
                // A call that is already a sequence (dotted type) gets the copies appended to it;
                // otherwise both are wrapped.
                ISequenceStatement statementAsSequence = statementCall as ISequenceStatement;
                if (statementAsSequence != null)
                {
                    statementAsSequence.AddStatement(afterCallAssignments);
                }
                else
                {
                    statementAsSequence = Builder.CreateSequenceStatement();
                    statementAsSequence.AddStatement(statementCall);
                    statementAsSequence.AddStatement(afterCallAssignments);
                    statementCall = statementAsSequence;
                }
            }
            return statementCall;
        }
        #endregion

        protected override void BeforeVisitTrees(ParallelClosed parallelClosed, IExpression exprInput)
        {
            long id = GetId(parallelClosed);

            // create only once:
            string stVarInEnd = ImplVarList.GetImplicitParallelBranchVariableName(ObjectName, id, true);
            SetPosition(id);
            IExpression expressionVarInEnd = Builder.CreateVariableExpression(stVarInEnd);
            // A closed parallel with no input starts from TRUE.
            if (exprInput == null)
            {
                exprInput = Builder.CreateExpression("TRUE");
            }

            IStatement statement = Builder.CreateAssignmentStatement(expressionVarInEnd, exprInput, Storage.None);
            AddStatement(statement);

            // Branches read the entry variable, so the input expression is evaluated only once.
            _expression = expressionVarInEnd;
        }

        protected override void AfterVisitTrees(ParallelClosed parallelClosed, List<IExpression> expressions)
        {
            long id = GetId(parallelClosed);
            string stVarOutEnd = ImplVarList.GetImplicitParallelBranchVariableName(ObjectName, id, false);
            IExpression expressionVarOutEnd = Builder.CreateVariableExpression(stVarOutEnd);
            // As in Process(ParallelClosed), nulls become TRUE after an error so the OR can be
            // built.
            if (HasErrors)
            {
                // Issued error avoids calling OR on named expressions
                expressions = expressions.Select(ex => ex ?? Builder.CreateExpression("TRUE")).ToList();
            }
            IExpression expressionOr = Builder.CreateOperatorExpression(Operator.Or, expressions.ToList());
            IStatement statement = Builder.CreateAssignmentStatement(expressionVarOutEnd, expressionOr, Storage.None);
            AddStatement(statement);
            _expression = expressionVarOutEnd;

            AddMonitoringExpression(parallelClosed, _expression);

            /*
             * If in QuickModel, the monitoring expression of the newly created expression was determined in the
             * subtrees. The expressions of the subtrees should not be used anymore in monitoring and "hidden" by the
             * new expression of the closed parallel; so replace them in the monitoring dictionary.
             */
            if (QuickModel)
            {
                foreach (Sequence branch in parallelClosed.Branches)
                {
                    ILadderPath path = _identificationModel.GetPath(branch);
                    Debug.Assert(path != null);
                    IExpression expressionToBeReplaced;
                    MonitoringExpressions.TryGetValue(path, out expressionToBeReplaced);
                    Debug.Assert(expressionToBeReplaced != null);
                    ReplaceExpressionsBelow(path, expressionToBeReplaced, _expression);
                }
            }
        }

        #region triggers
        /// <summary>
        /// Create a trigger expression and add it as an statement to the current network statement sequence.
        /// </summary>
        /// <param name="operand">The operand containing the value to the variable name and the edge</param>
        protected override void Trigger(Operand operand)
        {
            if (operand.Modifier.Edge == Edge.None)
            {
                return;
            }

            if (_ownerObjectType == OwnerObjectType.POUFunction)
            {
                // Functions cannot trigger on edges; the error is emitted and _expression is left
                // as it was.
                IStatement error = Builder.CreateErrorStatement(Resource.LM_Error_TriggerInFunction);
                AddStatement(error);
                return;
            }

            // ok
            string stVarName = ImplVarList.GetImplicitTriggerVariableName(ObjectName, _id, operand.Modifier.Edge == Edge.Rising);
            List<IAssignmentExpression> inputAssignments = new List<IAssignmentExpression>();
            // This form uses the current _expression, not the operand, as the clock, and replaces
            // it with the trigger output Q.
            IExpression exprAssignRight = _expression;

            IExpression varAssignLeft = Builder.CreateVariableExpression("CLK");
            if (exprAssignRight == null)
            {
                // A null clock is written as an empty expression so the call keeps a CLK argument.
                exprAssignRight = Builder.CreateExpression(string.Empty);
            }
            IAssignmentExpression assignment = Builder.CreateAssignmentExpression(varAssignLeft, exprAssignRight, false);
            inputAssignments.Add(assignment);
            ICallExpression2 callExpr = Builder.CreateCallExpression(null, false, stVarName, inputAssignments, null);

            SetPosition(operand);
            IStatement statement = Builder.CreateCallStatement(callExpr);
            AddStatement(statement);

            Builder.ClearCurrentPosition();
            _expression = Builder.CreateCompoAccessExpression(stVarName, "Q");
        }

        /// <summary>
        /// Create a trigger expression and add it as an statement to the current network statement sequence.
        /// </summary>
        /// <param name="operand">The operand containing the value to the variable name and the edge</param>
        protected override IExpression Trigger(Operand operand, IExpression expression)
        {
            if (operand.Modifier.Edge == Edge.None)
            {
                return expression;
            }

            if (_ownerObjectType == OwnerObjectType.POUFunction)
            {
                IStatement error = Builder.CreateErrorStatement(Resource.LM_Error_TriggerInFunction);
                AddStatement(error);
                return expression;
            }

            // ok
            string stVarName = ImplVarList.GetImplicitTriggerVariableName(ObjectName, _id, operand.Modifier.Edge == Edge.Rising);
            List<IAssignmentExpression> inputAssignments = new List<IAssignmentExpression>();
            IExpression exprAssignRight = expression;

            IExpression varAssignLeft = Builder.CreateVariableExpression("CLK");
            if (exprAssignRight == null)
            {
                exprAssignRight = Builder.CreateExpression(string.Empty);
            }
            IAssignmentExpression assignment = Builder.CreateAssignmentExpression(varAssignLeft, exprAssignRight, false);
            inputAssignments.Add(assignment);

            SetPosition(operand);
            ICallExpression2 callExpr = Builder.CreateCallExpression(null, false, stVarName, inputAssignments, null);

            Builder.ClearCurrentPosition();
            IStatement statement = Builder.CreateCallStatement(callExpr);
            AddStatement(statement);

            // Returns Q instead of setting _expression, so the caller decides how to chain it.
            return Builder.CreateCompoAccessExpression(stVarName, "Q");
        }

        /// <summary>
        /// Create a trigger expression and add it as an statement to the current network statement sequence.
        /// </summary>
        /// <param name="input">The operand containing the value to the variable name and the edge</param>
        protected override void Trigger(Input input, IExpression expression)
        {
            // A null input expression clears the state with no trigger, so a later null never
            // looks stale.
            if (expression == null)
            {
                ClearExpression();
                return;
            }

            long id = GetId(input);

            if (input.Pin.Modifier.Edge != Edge.None)
            {
                if (_ownerObjectType == OwnerObjectType.POUFunction)
                {
                    IStatement error = Builder.CreateErrorStatement(Resource.LM_Error_TriggerInFunction);
                    AddStatement(error);
                    return;
                }

                // ok
                string stVarName = ImplVarList.GetImplicitTriggerVariableName(ObjectName, id, input.Pin.Modifier.Edge == Edge.Rising);
                List<IAssignmentExpression> inputAssignments = new List<IAssignmentExpression>();
                IExpression exprAssignLeft = Builder.CreateVariableExpression("CLK");
                IAssignmentExpression assignment = Builder.CreateAssignmentExpression(exprAssignLeft, expression, false);
                inputAssignments.Add(assignment);

                SetPosition(id);
                ICallExpression2 callExpr = Builder.CreateCallExpression(null, false, stVarName, inputAssignments, null);

                Builder.ClearCurrentPosition();
                IStatement statement = Builder.CreateCallStatement(callExpr);
                AddStatement(statement);
                _expression = Builder.CreateCompoAccessExpression(stVarName, "Q");
            }
        }
        #endregion

        #region monitoring

        private void AddMonitoringExpression(object o, IExpression expression)
        {
            if (QuickModel)
            {
                ILadderPath path = _identificationModel.GetPath(o);
                if (path != null)
                {
                    // Dictionary.Add throws on a duplicate key, so each ladder path may be
                    // registered only once per run; paths already present must be updated through
                    // ReplaceExpressionsBelow instead.
                    MonitoringExpressions.Add(path, expression);
                }
            }
        }

        private void AddMonitoringExpressionForContact(Contact contact, IExpression operandExpr)
        {
            if (QuickModel)
            {
                ILadderPath path = _identificationModel.GetPath(contact);
                if (path != null)
                {
                    if (_expressionInParallelClosed != null)
                    {
                        // A literal TRUE seed is dropped instead of ANDed, so the first contact
                        // yields just its operand rather than TRUE AND operand.
                        if (_expressionInParallelClosed is ILiteralExpression le && le.ToString() == "TRUE")
                        {
                            // optimization - Previous _expression was trivial, so don't combine it with operandExpr
                            _expressionInParallelClosed = operandExpr;
                        }
                        else
                        {
                            _expressionInParallelClosed = Builder.CreateOperatorExpression(Operator.And,
                                new List<IExpression> { _expressionInParallelClosed, operandExpr }
                                );
                        }
                        // A contact after a closed parallel is monitored with the running AND of
                        // everything since the closing, not with its own operand alone.
                        MonitoringExpressions.Add(path, _expressionInParallelClosed);
                    }
                    else if (_expression != null)
                    {
                        MonitoringExpressions.Add(path, _expression);
                    }
                    else
                    {
                        MonitoringExpressions.Add(path, operandExpr);
                    }
                }
            }
        }

        /// <summary>
        /// Replacing those expressions that are below the given path with the given expression
        /// </summary>
        /// <param name="ladderPath">the path determining the subtree where the monitoring expressions should be replaced</param>
        /// <param name="exprExisting">the existing expression to be looked for</param>
        /// <param name="exprNew">the new expression</param>
        private void ReplaceExpressionsBelow(ILadderPath ladderPath, IExpression exprExisting, IExpression exprNew)
        {
            // Overwrites the branch root first, then recurses into every descendant whose
            // expression text equals exprExisting; matching is by ToString(), so two distinct
            // expression objects with the same text are both replaced.
            MonitoringExpressions[ladderPath] = exprNew;

            // Repeatedly search for an entry in the dcitionary that is below the given path and has the searched expression
            // The enum must be converted into a list to avoid an InvalidOperationException thrown at runtime
            foreach (ILadderPath path1 in
              MonitoringExpressions.Where(
                  e => e.Key.IsDescendantOf(ladderPath) && e.Value.ToString() == exprExisting.ToString()
                ).Select(e => e.Key).ToArray())
            {
                // and rebin it to the new expression
                ReplaceExpressionsBelow(path1, exprExisting, exprNew);
            }
        }
        #endregion
        #endregion
    }
}
