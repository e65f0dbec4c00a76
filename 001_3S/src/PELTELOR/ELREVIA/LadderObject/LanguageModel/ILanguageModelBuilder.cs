using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Builder object interface for composed language model parts.
	/// </summary>
	[ReleasedInterface]
	public interface ILanguageModelBuilder {
		/// <summary>
		/// Parses declaration code in the border of a graphical container (e.g. a program).
		/// The snippet will be parsed like in a function block.
		/// </summary>
		/// <param name="snippet">Declaration code</param>
		ISequenceStatement ParseInterfaceSnippet(string snippet);

		/// <summary>
		/// Parses "pure" ST code without CONSTANT, RETAIN and embedding into VAR_INPUT / VAR_OUTPUT etc.
		/// </summary>
		/// <param name="snippet">the code to parse.</param>
		/// <returns>a list of <see cref="ISequenceStatement2"/> statements aka the parsed code.</returns>
		ISequenceStatement2 ParseSTSnippet(string snippet);

		/// <summary>
		/// Create a new *empty* expression position object
		/// </summary>
		/// <param name="position">the new position id</param>
		/// <returns>the new element</returns>
		IExprementPosition CreateExprementPosition(long position);

		/// <summary>
		/// Creates a new expression, parsed from a string. 
		/// Throws an 'InvalidLanguageModelOperationException' if the parsing fails.
		/// </summary>
		/// <param name="text">The expression text to parse.</param>
		/// <returns>The expression language model object.</returns>
		IExpression CreateExpression(string text);

		/// <summary>
		/// Creates a new variable expression.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		/// <returns>The expression language model object.</returns>
		IExpression CreateVariableExpression(string name);

		/// <summary>
		/// Creates a new composite access expression.
		/// </summary>
		/// <param name="name">The name of the struct variable.</param>
		/// <param name="member">The member to access.</param>
		/// <returns>The expression language model object.</returns>
		IExpression CreateCompoAccessExpression(string name, string member);

		/// <summary>
		/// Creates a negated expression.
		/// </summary>
		/// <param name="expression">The operand.</param>
		/// <returns>The operator expression language model object.</returns>
		IOperatorExpression CreateNegatedExpression(IExpression expression);

		/// <summary>
		/// Creates an assignment expression.
		/// </summary>
		/// <param name="lhs">The assignee.</param>
		/// <param name="rhs">The right-hand side</param>
		/// <param name="outputAssignment">If true, the resulting assignment expression will have the output assign flag set.</param>
		/// <returns>The expression language model object.</returns>
		IAssignmentExpression CreateAssignmentExpression(IExpression lhs, IExpression rhs, bool outputAssignment);

		/// <summary>
		/// Creates a new error statement.
		/// </summary>
		/// <param name="pattern">A format pattern for the text.</param>
		/// <param name="args">The format arguments</param>
		/// <returns>A statement with the <see cref="StatementFlags.ContainsErrors"/> flag set</returns>
		IStatement CreateErrorStatement(string pattern, params object[] args);

		/// <summary>
		/// Creates a new warning statement.
		/// </summary>
		/// <param name="pattern">A format pattern for the text.</param>
		/// <param name="args">The format arguments</param>
		/// <returns>A statement with the <see cref="StatementFlags.ContainsWarnings"/> flag set</returns>
		IStatement CreateWarningStatement(string pattern, params object[] args);

		/// <summary>
		/// Creates a pragma statement with attribute.
		/// </summary>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="attributeValue">Value of the attribute.</param>
		/// <returns>A pragma statement with the attribute.</returns>
		IPragmaStatement CreatePragmaAttributeStatement(string attributeName, string attributeValue);

		/// <summary>
		/// Creates a new assignment statement.
		/// </summary>
		/// <param name="lhs">The assignee.</param>
		/// <param name="rhs">The right-hand side.</param>
		/// <param name="storage">If set to 'Set' or 'Reset', the returning statement will be an IfStatement of the form 'IF rhs THEN lhc := TRUE/FALSE END_IF', otherwise AssignmentStatement.</param>
		/// <returns>The statement language model object.</returns>
		IStatement CreateAssignmentStatement(IExpression lhs, IExpression rhs, Storage storage);

		/// <summary>
		/// Creates a new jump statement.
		/// </summary>
		/// <param name="condition">The condition. If empty, the jump will be unconditional.</param>
		/// <param name="label">The target label.</param>
		/// <returns>The statement language model object.</returns>
		IJumpStatement CreateJumpStatement(IExpression condition, string label);

		/// <summary>
		/// Creates a new label statement.
		/// </summary>
		/// <param name="label">The label.</param>
		/// <returns>The statement language model object.</returns>
		ILabelStatement CreateLabelStatement(string label);

		/// <summary>
		/// Creates a new return statement.
		/// </summary>
		/// <param name="condition">The return condition. If empty, the return will be unconditional.</param>
		/// <returns>The statement language model object.</returns>
		IReturnStatement CreateReturnStatement(IExpression condition);

		/// <summary>
		/// Creates a new if statement without breakpoint.
		/// </summary>
		/// <param name="condition">The condition.</param>
		/// <param name="thenBlock">The body.</param>
        /// <param name="noBP">if <c>true</c>: no position will be generated for the if statement</param>
		/// <returns>The statement language model object.</returns>
		IStatement CreateIfStatement(IExpression condition, IStatement thenBlock, bool noBP);

		/// <summary>
		/// Creates a new if statement without breakpoint.
		/// </summary>
		/// <param name="condition">The condition.</param>
		/// <param name="thenBlock">The body.</param>
		/// <returns>The statement language model object.</returns>
		IIfStatement CreateIfStatement(IExpression condition, IStatement thenBlock);

		/// <summary>
		/// Creates a variable declaration statement
		/// </summary>
		/// <param name="variables">implicit variables, whose type as containing separator "(): ]"</param>
		/// <param name="action">keyword like VAR, VAR_INPUT or VAR_OUTPUT</param>
		/// <returns>A new declaration statement</returns>
		IVariableDeclarationListStatement CreateImplicitVariableDeclarations(IEnumerable<IImplicitVariable> variables, string action);

		/// <summary>
		/// Creates a new operator expression.
		/// </summary>
		/// <param name="op">The operator.</param>
		/// <param name="expOperands">A list of operands.</param>
		/// <returns>The operator expression language model object.</returns>
		IOperatorExpression CreateOperatorExpression(Operator op, List<IExpression> expOperands);

		/// <summary>
		/// Creates a new (empty) sequence statement.
		/// </summary>
		/// <returns>The statement language model object.</returns>
		ISequenceStatement CreateSequenceStatement();

		/// <summary>
		/// Creates a new 'Null' (ie. 'no operation') statement.
		/// </summary>
		/// <returns>The statement language model object.</returns>
		ISequenceStatement CreateNullSequenceStatement();

		/// <summary>
		/// Creates a new conversion expression.
		/// </summary>
		/// <param name="stFrom">The type to convert from.</param>
		/// <param name="stTo">The type to convert to.</param>
		/// <param name="exp">The operand.</param>
		/// <returns>The expression language model object.</returns>
		IConversionExpression CreateConversionExpression(string stFrom, string stTo, IExpression exp);

		/// <summary>
		/// Creates a new call expression.
		/// </summary>
		/// <param name="target">The (optional) callee.</param>
		/// <param name="negate">The negation flag.</param>
		/// <param name="callee">The calee path.</param>
		/// <param name="inputAssignments">Input assignments.</param>
		/// <param name="outputAssignments">Output assignments.</param>
		/// <returns>The expression language model object.</returns>
		ICallExpression2 CreateCallExpression(IExpression target, bool negate, string callee, List<IAssignmentExpression> inputAssignments, List<IAssignmentExpression> outputAssignments);

		/// <summary>
		/// Creates a new call statement.
		/// </summary>
		/// <param name="callExpression">The ICallExpression used inside the CallStatement</param>
		/// <returns>The statement language model object.</returns>
		IStatement CreateCallStatement(ICallExpression callExpression);

		/// <summary>
		/// Creates a new NOT X.S IS ENUM TYPE{Error} statement.
		/// </summary>
		/// <param name="instance">The variable</param>
		/// <param name="error">The error text</param>
		/// <returns>The statement language model object.</returns>
		IStatement CreateNotIsEnumTypeAssertionStatement(string instance, string error);

		/// <summary>
		/// Creates a new expression statement.
		/// </summary>
		/// <param name="expInner">The expression to wrap inside an expression statement</param>
		/// <returns>The statement language model object.</returns>
		IExpressionStatement CreateExpressionStatement(IExpression expInner);

		/// <summary>
		/// Creates a new super expression.
		/// </summary>
		/// <returns>The expression language model object.</returns>
		IBaseExpression CreateSuperExpression();

		/// <summary>
		/// Creates a new this expression.
		/// </summary>
		/// <returns>The expression language model object.</returns>
		IThisExpression CreateThisExpression();

		/// <summary>
		/// Sets an exprement position on an exprement
		/// </summary>
		/// <param name="exprPos">The exprement position.</param>
		/// <param name="exprement">The exprement.</param>
		void SetExprementPosition(IExprementPosition exprPos, IExprement exprement);
	}
}
