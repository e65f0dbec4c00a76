using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
    /// <summary>
    /// It is a facade for <see cref="ILanguageModelBuilder6" />. The user of this class,
    /// the ladder editor or the code generation, shall use this class to build implicit
    /// language model elements in an own interface. 
    /// The doc-comments of the methods states the corresponding structured code syntax
    /// and mention an example code in comment '(* xxx *)'. 
    /// The following methods uses the term "quickparse", which means the code snippet
    /// is only parsed and not yet analyzed in terms of its semantics or types.
    /// </summary>
    [SuppressMessage(
        "Major Code Smell",
        "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)",
        Justification = "Rule does not make sense for the builder pattern")]
    public class LadderLanguageModelBuilder : ILanguageModelBuilder2, ILanguageModelBuilder
    {
        private readonly ILanguageModelBuilder6 _builder;
        /// <summary>
        /// This is null until CreateExprementPosition is called; while it is null, elements are
        /// created without a source position.
        /// </summary>
        private IExprementPosition _currentPosition;

        // language element factory
        internal LadderLanguageModelBuilder(ILanguageModelBuilder6 builder)
        {
            // The builder is required because every factory method delegates to it.
            ExceptionUtil.VerifyNotNull(builder, "builder");
            _builder = builder;
        }

        #region ILanguageModelBuilder2 Members

        public IExprementPosition CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
        }

        public void ClearCurrentPosition()
        {
            _currentPosition = null;
        }

        public ISequenceStatement ParseInterfaceSnippet(string snippet)
        {
            return _builder.ParseInterfaceSnippet(snippet, true);
        }

        public ISequenceStatement2 ParseSTSnippet(string snippet)
        {
            return _builder.ParseSTSnippet(snippet, true);
        }

        #region OperatorExpression
        /// <summary>
        /// Creates a new operator expression. Operands which are null are skipped.
        /// Syntax: <code>term1 operator1 term2 operator2 term3...</code>
        /// Examples: "a + 1", "c OR d"
        /// </summary>
        /// <param name="op">The operator to apply.</param>
        /// <param name="expOperands">A list of operands for the given operator.</param>
        /// <returns>A new operator expression</returns>
        public IOperatorExpression CreateOperatorExpression(Operator op, List<IExpression> expOperands)
        {
            // A null list throws here, before the builder is reached, because Where is called on
            // it directly; null entries are dropped, so an all-null list reaches the builder as an
            // empty list.
            return _builder.CreateOperatorExpression(_currentPosition, op, expOperands.Where(expr => expr != null).ToList());
        }
        #endregion

        #region ConversionExpression
        /// <summary>
        /// Creates a new conversion expression. 
        /// Syntax: <code>NAME_FROM_TO(expression)</code>
        /// Example: "INT_TO_DINT(yourExpression)" (* conversion from INT to DINT *)
        /// </summary>
        /// <param name="stFrom">String representing the source type for the conversion.</param>
        /// <param name="stTo">String representing the target type for the conversion.</param>
        /// <param name="exp">The expression to convert.</param>
        /// <returns>A new conversion expression, or null if one of the types cannot be parsed</returns>
        public IConversionExpression CreateConversionExpression(string stFrom, string stTo, IExpression exp)
        {
            ICompiledType typeFrom = _builder.ParseType(stFrom);
            ICompiledType typeTo = _builder.ParseType(stTo);
            // If either type name fails to parse, null is returned instead of a conversion with a
            // missing type.
            if (typeFrom != null && typeTo != null)
                return _builder.CreateConversionExpression(_currentPosition, typeFrom.Class, typeTo.Class, exp);
            return null;
        }
        #endregion

        #region ParseExpression


        /// <summary>
        /// Parses a string to an expression. 
        /// This method can also be called to create a variable expression by parsing the name the variable.
        /// If a current position is set, it is prefixed to the text as position pragma.
        /// Use <see cref="LadderLanguageModelBuilder.CreateVariableExpression" /> if the variable syntax is not
        /// known at design time.
        /// Examples: "a", "(a[1] + 2)" (* array access with arithmetic expression *)
        /// </summary>
        /// <param name="text">The text to parse.</param>
        /// <returns>A new language element which syntax and semantics may be changed in further
        /// compiling steps, or null if <paramref name="text"/> is null.</returns>
        public IExpression CreateExpression(string text)
        {
            if (text == null)
                return null;
            if (CurrentPosition != null)
                text = string.Format("{{p {0}}}{1}", CurrentPosition.Position, text);

            string stErrors;
            return _builder.ParseExpression(null, text, true, true, out stErrors);
        }
        #endregion

        #region VariableExpression
        /// <summary>
        /// Creates a new variable expression.
        /// Syntax: <code>name</code>
        /// Example: "variable1"
        /// </summary>
        /// <param name="name">The name of variable.</param>
        /// <returns>A new variable expression, or null if <paramref name="name"/> is null</returns>
        public IExpression CreateVariableExpression(string name)
        {
            if (name == null)
                return null;
            return _builder.CreateVariableExpression(CurrentPosition, name);
        }

        #endregion

        #region CompoAccessExpression
        /// <summary>
        /// Creates a new composed access expression. This represents a member access
        /// to an interface, structure or a function block. 
        /// Syntax: <code>name.member</code>
        /// Example: "variable1.a"
        /// </summary>
        /// <param name="name">The name of variable to access, i.e. the compound</param>
        /// <param name="member">The name of the member to access.</param>
        /// <returns>A new composed access expression, or null if one of the names is null</returns>
        public IExpression CreateCompoAccessExpression(string name, string member)
        {
            if (name == null || member == null)
                return null;
            // The compound can be a full expression such as "a.b" or "arr[1]", while the member is
            // always a single variable name.
            IExpression exCompo = _builder.ParseExpression(name, true);
            IVariableExpression2 varMember = _builder.CreateVariableExpression(CurrentPosition, member);
            return _builder.CreateCompoAccessExpression(CurrentPosition, exCompo, varMember);
        }
        #endregion

        #region NegatedExpression
        /// <summary>
        /// Creates a new boolean negated expression.  
        /// Syntax: <code>NOT expression</code>
        /// Example: "NOT (x &lt;&gt; FALSE)"
        /// </summary>
        /// <param name="expression">The expression to negate.</param>
        /// <returns>A new boolean expression, or null if <paramref name="expression"/> is null.</returns>
        public IOperatorExpression CreateNegatedExpression(IExpression expression)
        {
            if (expression == null)
                return null;
            return _builder.CreateOperatorExpression(CurrentPosition, Operator.Negation, expression);
        }
        #endregion

        #region AssignmentExpression
        /// <summary>
        /// Creates a new assignment expression.  
        /// Syntax (not an assignment statement since assignment expression miss the semicolon): <code>left := right</code>
        /// Example: "varOutput := 1"
        /// </summary>
        /// <param name="lhs">Left expression</param>
        /// <param name="rhs">Right expression</param>
        /// <param name="outputAssignment">True to create an output assignment ('=>'), false for a normal assignment (':=').</param>
        /// <returns>A new <see cref="IAssignmentExpression" /></returns>
        public IAssignmentExpression CreateAssignmentExpression(IExpression lhs, IExpression rhs, bool outputAssignment)
        {
            // Despite the operator's name, an output assignment uses RefAssignment, which
            // corresponds to '=>'.
            Operator op = outputAssignment ? Operator.RefAssignment : Operator.Assignment;
            return _builder.CreateAssignmentExpression(CurrentPosition, lhs, rhs, op);
        }
        #endregion


        #region ErrorStatement
        internal string PrepareAdmonitionText(string pattern, params object[] args)
        {
            // A text given without arguments is used as it stands, placeholders included.
            return (args.Length == 0 ? pattern : string.Format(pattern, args)).Replace("'", "$'");
        }

        /// <summary>
        /// Creates an error pragma statement, which makes the compiler report an error.
        /// Single quotes in the text are escaped with '$'.
        /// Syntax: <code>{error 'some text'}</code>
        /// </summary>
        /// <param name="pattern">Format string pattern</param>
        /// <param name="args">Arguments of format string</param>
        /// <returns>A new <see cref="IStatement" /> or null</returns>
        public IStatement CreateErrorStatement(string pattern, params object[] args)
        {
            string stAdmonition = string.Format("error '{0}'", PrepareAdmonitionText(pattern, args));
            return _builder.CreatePragmaStatement2(CurrentPosition, stAdmonition);
        }

        /// <summary>
        /// Creates a warning pragma statement, which makes the compiler report a warning.
        /// Single quotes in the text are escaped with '$'.
        /// Syntax: <code>{warning 'some text'}</code>
        /// </summary>
        /// <param name="pattern">Format string pattern</param>
        /// <param name="args">Arguments of format string</param>
        /// <returns>A new <see cref="IStatement" /> or null</returns>
        public IStatement CreateWarningStatement(string pattern, params object[] args)
        {
            string stAdmonition = string.Format("warning '{0}'", PrepareAdmonitionText(pattern, args));
            return _builder.CreatePragmaStatement2(CurrentPosition, stAdmonition);
        }
        #endregion

        /// <summary>
        /// Creates a statement with attribute pragma, e.g. "{attribute 'no_check' := '1'}". 
        /// Syntax: <code>{attribute 'name' := 'value'}</code>
        /// </summary>
        /// <param name="attributeName">Name of wanted attribute</param>
        /// <param name="attributeValue">value of the attribute</param>
        /// <returns>A new <see cref="IPragmaStatement" /> or null</returns>
        /// <seealso cref="CreateErrorStatement" />
        /// <seealso cref="CreateWarningStatement" />
        public IPragmaStatement CreatePragmaAttributeStatement(string attributeName, string attributeValue)
        {
            return _builder.CreatePragmaAttributeStatement(CurrentPosition, attributeName, attributeValue);
        }

        /// <summary>
        /// Creates an assignment statement based on the provided information.  
        /// Syntax: <code> lhs := rhs; </code>
        /// </summary>
        /// <param name="lhs">Left hand side expression</param>
        /// <param name="rhs">Right hand side expression</param>
        /// <param name="storage">Describes whether the assingment is a normal one, a set or reset one</param>
        /// <returns>A new IStatement</returns>
        public IStatement CreateAssignmentStatement(IExpression lhs, IExpression rhs, Storage storage)
        {
            Operator op;
            // SRS maps to a set assignment and SRR to a reset assignment; every other storage
            // value produces a plain := assignment.
            if (storage == Storage.Set)
            {
                op = Operator.RefSet;
            }
            else if (storage == Storage.Reset)
            {
                op = Operator.RefReset;
            }
            else
            {
                op = Operator.Assignment;

            }
            IExpression exAssignment = _builder.CreateAssignmentExpression(CurrentPosition, lhs, rhs, op);
            return _builder.CreateExpressionStatement(exAssignment);
        }

        #region LabelStatement
        /// <summary>
        /// Creates a label statement.  
        /// Syntax: <code>labelname: STMT;</code>
        /// Example: test_1: RETURN;
        /// </summary>
        /// <param name="label">The provided label.</param>
        /// <returns>A new <see cref="ILabelStatement" />.</returns>
        public ILabelStatement CreateLabelStatement(string label)
        {
            return _builder.CreateLabelStatement(CurrentPosition, label);
        }
        #endregion

        #region IfStatement

        /// <summary>
        /// Creates an if statement taking just the condition and the then block. 
        /// Syntax: <code>IF condition THEN thenBlock END_IF;</code>
        /// Example; "IF a = 1 THEN b:= 2; END_IF"
        /// </summary>
        /// <param name="condition">The expression to be progammed as condition.</param>
        /// <param name="thenBlock">The statment or statment sequence to be end at label "THEN".</param>
        /// <returns>A new <see cref="IIfStatement" />
        /// <seealso cref="IIfStatement.Then" />
        /// <seealso cref="IIfStatement.Else" />
        /// </returns>
        public IIfStatement CreateIfStatement(IExpression condition, IStatement thenBlock)
        {
            ISequenceStatement2 seqThen = _builder.CreateSequenceStatement(CurrentPosition);
            seqThen.AddStatement(thenBlock);
            return _builder.CreateIfStatement(CurrentPosition, condition, seqThen);
        }

        /// <summary>
        /// Creates an if statement taking the condition, the then block and an else block. 
        /// Syntax: <code>IF condition THEN thenBlock ELSE elseBlock END_IF;</code>
        /// Example; "IF a = 1 THEN b:= 2; ELSE b:= 3; END_IF"
        /// </summary>
        /// <param name="expCondition">The expression to be progammed as condition.</param>
        /// <param name="thenBlock">The statment or statment sequence to be end at label "THEN".</param>
        /// <param name="elseBlock">The statment or statment sequence to be end at label "ELSE".</param>
        /// <returns>A new <see cref="IIfStatement" />
        /// <seealso cref="IIfStatement.Then" />
        /// <seealso cref="IIfStatement.Else" />
        /// </returns>
        public IIfStatement CreateIfStatement(IExpression expCondition, IStatement thenBlock, IStatement elseBlock)
        {
            ISequenceStatement2 seqThen = _builder.CreateSequenceStatement(CurrentPosition);
            seqThen.AddStatement(thenBlock);
            ISequenceStatement2 seqElse = _builder.CreateSequenceStatement(CurrentPosition);
            seqElse.AddStatement(elseBlock);
            return _builder.CreateIfStatement(CurrentPosition, expCondition, seqThen, seqElse);
        }


        /// <summary>
        /// Creates an if statement taking the condition and the then block. 
        /// Syntax: <code>IF expCondition THEN STMTs END_IF;</code>
        /// Example; "IF a = 1 THEN b:= 2; END_IF"
        /// </summary>
        /// <param name="expCondition">The expression to be progammed as condition.</param>
        /// <param name="seqThen">The statment sequence to be end at label "THEN".</param>
        /// <returns>A new <see cref="IIfStatement" />
        /// <seealso cref="IIfStatement.Then" />
        /// <seealso cref="IIfStatement.Else" />
        /// </returns>
        public IIfStatement CreateIfStatement(IExpression expCondition, ISequenceStatement2 seqThen)
        {
            return _builder.CreateIfStatement(CurrentPosition, expCondition, seqThen);
        }

        /// <summary>
        /// Creates an if statement taking the condition, the then block and an else block. 
        /// Syntax: <code>IF expCondition THEN STMTs_1 ELSE STMTs_2 END_IF;</code>
        /// Example; "IF a = 1 THEN b:= 2; ELSE b:= 3; END_IF"
        /// </summary>
        /// <param name="expCondition">The expression to be progammed as condition.</param>
        /// <param name="seqThen">The statment sequence to be end at label "THEN".</param>
        /// <param name="seqElse">The statment sequence to be end at label "ELSE".</param>
        /// <returns>A new <see cref="IIfStatement" />
        /// <seealso cref="IIfStatement.Then" />
        /// <seealso cref="IIfStatement.Else" />
        /// </returns>
        public IIfStatement CreateIfStatement(IExpression expCondition, ISequenceStatement2 seqThen, ISequenceStatement2 seqElse)
        {
            return _builder.CreateIfStatement(CurrentPosition, expCondition, seqThen, seqElse);
        }

        /// <summary>
        /// Creates an if elsif ... endif statement. The ELSIF branches are built as
        /// nested if statements inside the else blocks.
        /// <example>
        /// <code>
        ///     IF (a=b) THEN
        ///         b[0] := b[0] and a;
        ///     ELSIF (a>b) THEN
        ///         b[0] := b[0] or a;
        ///     ELSE
        ///         b[1] := b[0] or a;
        ///     END_IF
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="exprConditions">The expressions to be progammed as conditions.</param>
        /// <param name="seqThens">List of the statment sequence for a condition in the list 
        /// <paramref name="exprConditions"/>.</param>
        /// <param name="seqElse">The statment sequence to process if none of the conditions
        /// in <paramref name="exprConditions"/> are true.</param>
        /// <returns>A new <see cref="IIfStatement" />
        /// <seealso cref="IIfStatement.Then" />
        /// <seealso cref="IIfStatement.Else" />
        /// </returns>
        public IIfStatement CreateIfStatement(
            IList<IExpression> exprConditions, 
            IList<ISequenceStatement2> seqThens, 
            ISequenceStatement2 seqElse)
        {
            ExceptionUtil.VerifyNotNull(exprConditions, "exprConditions");
            ExceptionUtil.VerifyNotNull(seqThens, "seqThens");
            // The lists are matched by index, so a difference in length would pair a condition
            // with the wrong THEN block or read past the end of the shorter list.
            if (exprConditions.Count != seqThens.Count)
                throw new ArgumentException("Unbalanced count of conditions and THEN-blocks");

            // The chain is built from the last condition backwards so that each ELSE wraps the IF
            // that follows it; with three conditions, index 2 is built first around seqElse and
            // index 0 ends up as the outermost statement.
            IStatement stat = seqElse;
            // Each pass puts the statement built so far into a fresh ELSE sequence, so no sequence
            // statement is ever added to two parents.
            for (int i = exprConditions.Count - 1; i >= 0; i--)
            {
                IExpression exCond = exprConditions[i];
                ISequenceStatement2 seqThen = seqThens[i];
                ISequenceStatement2 seqElseNested = _builder.CreateSequenceStatement(CurrentPosition);
                seqElseNested.AddStatement(stat);
                stat = _builder.CreateIfStatement(CurrentPosition, exCond, seqThen, seqElseNested);
            }
            // With empty lists the loop never runs and stat is still seqElse, which is a sequence
            // and not an IIfStatement, so the cast returns null.
            return stat as IIfStatement;
        }

        /// <summary>
        /// Creates an if statement taking the condition and the then block. 
        /// Syntax: <code>IF condition THEN STMTs END_IF;</code>, with <paramref name="noBP"/>
        /// <code>{nobp} IF condition THEN {bp} STMTs END_IF; {bp}</code>
        /// </summary>
        /// <param name="condition">The expression to be progammed as condition.</param>
        /// <param name="thenBlock">The statment or statment sequence to be end at label "THEN".</param>
        /// <param name="noBP">If true, no breakpoint can be set on the if statement itself;
        /// breakpoints are enabled again inside <paramref name="thenBlock" /> and after the if statement.</param>
        /// <returns>A new <see cref="IStatement" />, which is either of type <see cref="IIfStatement" />
        /// or of type <see cref="ISequenceStatement" />.
        /// <seealso cref="IIfStatement.Then" />
        /// <seealso cref="IIfStatement.Else" />
        /// </returns>
        public IStatement CreateIfStatement(IExpression condition, IStatement thenBlock, bool noBP)
        {
            IStatement result;
            ISequenceStatement2 thenSeq = _builder.CreateSequenceStatement(null);
            if (noBP)
                thenSeq.AddStatement(_builder.CreatePragmaStatement2(null, "bp"));
            thenSeq.AddStatement(thenBlock);

            result = _builder.CreateIfStatement(CurrentPosition, condition, thenSeq);

            // Here the result is a sequence of nobp, the if statement and bp, not an IIfStatement,
            // so callers must not cast it to IIfStatement without checking.
            if (noBP)
            {
                ISequenceStatement2 all = _builder.CreateSequenceStatement(null);
                all.AddStatement(_builder.CreatePragmaStatement2(null, "nobp"));
                all.AddStatement(result);
                all.AddStatement(_builder.CreatePragmaStatement2(null, "bp"));
                return all;
            }
            return result;
        }
        #endregion

        #region Declarations
        /// <summary>
        /// Creates a (local) variable declaration list for the provided arguments. 
        /// Syntax: <code>
        /// VAR 
        ///     listEntry1...n: TYPE;
        /// END_VAR
        /// </code>
        /// Example:
        /// <code>
        /// VAR 
        ///       x: BOOL;
        ///       z: DINT;
        /// END_VAR
        /// </code>
        /// Variables without type are declared with type __LAZY. The attributes of each
        /// variable are placed as attribute pragmas before its declaration.
        /// </summary>
        /// <param name="variables">List of user provided variables</param>
        /// <param name="action">Value of the attribute 'action' which is placed in front of the declarations.
        /// No such attribute is created if it is null or empty.
        /// </param>
        /// <returns>A <see cref="IVariableDeclarationListStatement" /></returns>
        public IVariableDeclarationListStatement CreateImplicitVariableDeclarations(IEnumerable<IImplicitVariable> variables, string action)
        {
            ISequenceStatement2 seq = _builder.CreateSequenceStatement(CurrentPosition);
            // The action attribute comes first so that it precedes every declaration in the list.
            if (!string.IsNullOrEmpty(action))
            {
                IPragmaStatement pragma = _builder.CreatePragmaAttributeStatement(CurrentPosition, "action", action);
                seq.AddStatement(pragma);
            }
            foreach (IImplicitVariable variable in variables)
            {
                if (variable.Attributes != null
                    && variable.Attributes.Length > 0)
                {
                    foreach (IAttribute attribute in variable.Attributes)
                    {
                        IPragmaStatement pragma = _builder.CreatePragmaAttributeStatement(CurrentPosition, attribute.Name, attribute.Value);
                        seq.AddStatement(pragma);
                    }
                }
                ICompiledType type;
                if (variable.Type != null)
                {
                    type = _builder.ParseType(variable.Type, false);
                }
                else
                {
                    type = _builder.ParseType("__LAZY", false);
                }
                IStatement stat = _builder.CreateVariableDeclarationStatement(CurrentPosition, variable.Name, type, null, null);
                seq.AddStatement(stat);
            }
            return _builder.CreateVariableDeclarationListStatement(CurrentPosition, VarFlag.VarNormal, seq);
        }

        #endregion
        #region SequenceStatement
        /// <summary>
        /// Creates an empty sequence of statements at the current position, to which
        /// statements can be added.
        /// Syntax: <code>code1A; code1B ...; codeNA; codeNB </code>
        /// Example: "var1:=0; var1:=var1+1;"
        /// </summary>
        /// <returns>A new <see cref="ISequenceStatement" /></returns>
        public ISequenceStatement CreateSequenceStatement()
        {
            return _builder.CreateSequenceStatement(CurrentPosition);
        }

        /// <summary>
        /// Creates an empty sequence of statements without a position.
        /// Example: see comment at <see cref="CreateSequenceStatement" />
        /// </summary>
        /// <returns>A new <see cref="ISequenceStatement" />, which is empty.
        /// </returns>
        public ISequenceStatement CreateNullSequenceStatement()
        {
            return _builder.CreateSequenceStatement(null);
        }
        #endregion

        #region CallExpression
        /// <summary>
        /// Creates an explict call expression. 
        /// Syntax: <code>_fbInstance.FbMethod( Input_var1 := x ) </code>
        /// Example code: "_fbInstance.FbMethod( Input_var1 := x )" (* Call of method inside a function block instance *) 
        /// </summary>
        /// <param name="target">Ignored.</param>
        /// <param name="negate">Ignored.</param>
        /// <param name="callee">The name of the function/method or function block beeing called.</param>
        /// <param name="inputAssignments">List of assignments which values are assigned to the formal 
        /// parameters of the callee.</param>
        /// <param name="outputAssignments">List of assignments formal return value are assigned to actual values.</param>
        /// <returns>A new <see cref="ICallExpression2" />
        /// </returns>
        public ICallExpression2 CreateCallExpression(
            IExpression target, 
            bool negate, 
            string callee, 
            List<IAssignmentExpression> inputAssignments, 
            List<IAssignmentExpression> outputAssignments)
        {
            // A null input list is replaced by an empty one, and the output list is copied, so the
            // caller's list is never passed to the builder.
            if (inputAssignments == null)
                inputAssignments = new List<IAssignmentExpression>();

            List<IAssignmentExpression> paraOut = new List<IAssignmentExpression>();
            if (outputAssignments != null)
            {
                foreach (IAssignmentExpression i in outputAssignments)
                {
                    paraOut.Add(i);
                }
            }

            IExpression exCallee = CreateExpression(callee);
            return _builder.CreateCallExpression(CurrentPosition, exCallee, null, null, inputAssignments, paraOut);
        }

        /// <summary>
        /// Creates a call statement, i.e. a sequence statement holding the call expression
        /// as its only expression statement.
        /// Syntax: <code>_fbInstance.FbMethod( Input_var1 := x ); </code>
        /// Example code: "_fbInstance.FbMethod( Input_var1 := x );" (* Call of method inside a function block instance *) 
        /// </summary>
        /// <param name="callExpression">Call expression which has to be inserted as the only one ExpressionStatement
        /// in the sequence statement. 
        /// </param>
        /// <returns>A new sequence statement containing the given <paramref name="callExpression" /> 
        /// as <see cref="IStatement" /></returns>
        public IStatement CreateCallStatement(ICallExpression callExpression)
        {
            ISequenceStatement2 seqStatement = _builder.CreateSequenceStatement(CurrentPosition);
            IStatement statement = _builder.CreateExpressionStatement(callExpression);
            seqStatement.AddStatement(statement);
            return seqStatement;
        }
        #endregion

        #region TypeAssertionStatement
        /// <summary>
        /// Creates a pragma assertion which checks that the given variable is of the given type.
        /// Unless <paramref name="keepDot"/> is set, the last dotted part of <paramref name="type"/> is cut off.
        /// See also <see cref="CreateHasTypeExpression" />.
        /// </summary>
        /// <param name="variable">Name of the variable to check.</param>
        /// <param name="type">Name of the expected type.</param>
        /// <param name="keepDot">If true, <paramref name="type"/> is used as given.</param>
        /// <returns>A new pragma assertion as <see cref="IStatement" /></returns>
        public IStatement CreateTypeAssertionStatement(string variable, string type, bool keepDot = false)
        {
            if (!keepDot)
            {
                // cut off the part behind the last dot
                int iPos = type.LastIndexOf('.');
                if (iPos >= 0)
                    type = type.Substring(0, iPos);
            }

            string stError = String.Format(Resource.LM_ErrorNotAnInstanceOf, variable, type);
            // the resource text escapes quotes with '$', which is not wanted in the assertion message
            stError = stError.Replace("$'", "'");
            IHasTypeExpression exAssertion = CreateHasTypeExpression(variable, type);
            return _builder.CreatePragmaAssertion(CurrentPosition, exAssertion, stError);
        }

        /// <summary>
        /// Creates a type test expression which checks whether the given variable is of the given type.
        /// </summary>
        /// <param name="variable">Name of variable which is the target of the type test.</param>
        /// <param name="type">Name of the type which is checked.</param>
        /// <returns>A new <see cref="IHasTypeExpression" />
        /// </returns>
        public IHasTypeExpression CreateHasTypeExpression(string variable, string type)
        {
            IExpression exFromVariable = _builder.ParseExpression(variable, true);
            ICompiledType tyTo = _builder.ParseType(type, false);
            IVariableReference varRef = _builder.CreateVariableReference(CurrentPosition, exFromVariable);
            return _builder.CreateHasTypeExpression(CurrentPosition, varRef, tyTo);
        }

        /// <summary>
        /// Creates a pragma statement which asserts that the given instance is not of an enumeration type. 
        /// </summary>
        /// <param name="instance">Name of variable which is checked.</param>
        /// <param name="error">Admonition on failure.</param>
        /// <returns>A new <see cref="IStatement" />, which is a
        /// pragma with syntax: "assert(NOT isenumtype(instance), 'error')"
        /// </returns>
        public IStatement CreateNotIsEnumTypeAssertionStatement(string instance, string error)
        {
            // The error text is inserted between single quotes without escaping, so it must not
            // itself contain an unescaped single quote.
            string stPragmaStart = String.Format("assert(NOT isenumtype({0}), '{1}')", instance, error);
            return _builder.CreatePragmaStatement2(CurrentPosition, stPragmaStart);
        }
        #endregion
        public IReturnStatement CreateReturnStatement(IExpression condition)
        {
            return _builder.CreateReturnStatement(CurrentPosition, condition);
        }

        public IJumpStatement CreateJumpStatement(IExpression condition, string label)
        {
            return _builder.CreateJumpStatement(CurrentPosition, condition, label);
        }

        public IExpressionStatement CreateExpressionStatement(IExpression expInner)
        {
            IExpressionStatement expressionStatement = _builder.CreateExpressionStatement(expInner);
            // CreateExpressionStatement takes no position, so the position is attached afterwards.
            _builder.SetExprementPosition(CurrentPosition, expressionStatement);
            return expressionStatement;
        }

        public IBaseExpression CreateSuperExpression()
        {
            return _builder.CreateSuperExpression(CurrentPosition);
        }

        public IThisExpression CreateThisExpression()
        {
            return _builder.CreateThisExpression(CurrentPosition);
        }

        public IExprementPosition CreateExprementPosition(long position)
        {
            // The new position is also stored as the current position, so every later Create call
            // is tagged with it until ClearCurrentPosition is called.
            _currentPosition = _builder.CreateExprementPosition(position);
            return _currentPosition;
        }

        public void SetExprementPosition(IExprementPosition exprPos, IExprement exprement)
        {
            _builder.SetExprementPosition(exprPos, exprement);
        }

        public ISequenceStatement CreateStaticImplicitVariableDeclarationSnippet(IEnumerable<IImplicitVariable> variables)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("VAR_STAT");
            foreach (var variable in variables)
            {
                ICompiledType type;
                if (variable.Attributes != null)
                {
                    foreach (IAttribute attribute in variable.Attributes)
                    {
                        IPragmaStatement pragma = _builder.CreatePragmaAttributeStatement(CurrentPosition, attribute.Name, attribute.Value);
                        sb.AppendLine(pragma.ToString());
                    }
                }
                if (variable.Type != null)
                {
                    type = _builder.ParseType(variable.Type, false);
                }
                else
                {
                    type = _builder.ParseType("__LAZY", false);
                }
                // A type that ParseType could not parse comes back null and would throw here.
                string var = string.Format("{0} : {1};", variable.Name, type.ToString());
                sb.AppendLine(var);

            }
            sb.AppendLine("END_VAR");
            // The whole VAR_STAT ... END_VAR block is parsed in one call, so the variables are
            // declared as static variables instead of the VarNormal list.
            return _builder.ParseInterfaceSnippet(sb.ToString(), true);
        }

        /// <summary>
        /// Creates a pragma statement with a user provided body.
        /// Syntax: <code>{pragma}</code>
        /// Example: "{nobp}"
        /// </summary>
        /// <param name="pragma">The pragma text without brackets.</param>
        /// <returns>A new pragma as an IStatement.
        /// </returns>
        public IStatement CreatePragmaStatement(string pragma)
        {
            return _builder.CreatePragmaStatement2(CurrentPosition, pragma);
        }

        public IPragmaIfStatement CreatePragmaIfStatement(
            IExpression exprCondition,
            ISequenceStatement2 seqThen,
            ISequenceStatement2 seqElse)
        {
            return _builder.CreatePragmaIfStatement(CurrentPosition, exprCondition, seqThen, seqElse);
        }
        #endregion
    }
}
