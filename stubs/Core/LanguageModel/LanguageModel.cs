// Stand-in for the IDE framework: the compiler's language model objects (expressions and statements).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
	/// <summary>An expression or a statement of the language model.</summary>
	public interface IExprement { }

	/// <summary>The position that an exprement stands for.</summary>
	public interface IExprementPosition { }

	public interface IExpression : IExprement { }

	public interface IStatement : IExprement { }

	public interface ISequenceStatement : IStatement { }

	public interface ISequenceStatement2 : ISequenceStatement { }

	public interface IIfStatement : IStatement { }

	public interface IJumpStatement : IStatement { }

	public interface IReturnStatement : IStatement { }

	public interface ILabelStatement : IStatement { }

	public interface IPragmaStatement : IStatement { }

	public interface IExpressionStatement : IStatement { }

	public interface IVariableDeclarationListStatement : IStatement { }

	public interface IAssignmentExpression : IExpression { }

	public interface IOperatorExpression : IExpression { }

	public interface IConversionExpression : IExpression { }

	public interface ICallExpression : IExpression { }

	public interface ICallExpression2 : ICallExpression { }

	public interface IThisExpression : IExpression { }

	public interface IBaseExpression : IExpression { }

	/// <summary>The builder that the IDE's compiler hands out for creating language model objects.</summary>
	public interface ILanguageModelBuilder6 { }

	/// <summary>The operators of the language model.</summary>
	public enum Operator
	{
		And,
		Or,
		Assignment,
		RefAssignment,
		RefSet,
		RefReset,
		Negation,
		ConversionByModifier,
		ConversionOperator,
		Super,
		This,
		Subtract,
		Multiply,
	}
}
