// Stand-in for the IDE framework: the compiler's language model objects (expressions and statements).
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	/// <summary>An expression or a statement of the language model.</summary>
	public interface IExprement { }

	/// <summary>The position that an exprement stands for.</summary>
	public interface IExprementPosition
	{
		long Position { get; }
	}

	public interface IExpression : IExprement
	{
		IExprementPosition Position { get; }
	}

	/// <summary>A compiled expression: its type, and whether it is a literal.</summary>
	public interface IExpression2 : IExpression
	{
		ICompiledType Type { get; }

		bool IsLiteral { get; }
	}

	public interface IExpression3 : IExpression2
	{
		/// <summary>The variable the expression names, seen from a scope; null for other expressions.</summary>
		IVariable GetVariable(IScope scope);
	}

	public interface IStatement : IExprement { }

	public interface ISequenceStatement : IStatement
	{
		IEnumerable<IStatement> Statements { get; }

		void AddStatement(IStatement statement);
	}

	public interface ISequenceStatement2 : ISequenceStatement { }

	public interface IIfStatement : IStatement { }

	public interface IJumpStatement : IStatement { }

	public interface IReturnStatement : IStatement { }

	public interface ILabelStatement : IStatement { }

	public interface IPragmaStatement : IStatement { }

	public interface IPragmaIfStatement : IStatement { }

	public interface IExpressionStatement : IStatement { }

	public interface IVariableDeclarationListStatement : IStatement { }

	public interface IAssignmentExpression : IExpression { }

	public interface IOperatorExpression : IExpression { }

	public interface IConversionExpression : IExpression { }

	public interface ICallExpression : IExpression { }

	public interface ICallExpression2 : ICallExpression { }

	public interface IThisExpression : IExpression { }

	public interface IBaseExpression : IExpression { }

	public interface IHasTypeExpression : IExpression { }

	public interface ILiteralExpression : IExpression { }

	public interface IVariableExpression2 : IExpression { }

	/// <summary>A reference to a variable, made from an expression.</summary>
	public interface IVariableReference { }

	/// <summary>A type of the compiler.</summary>
	public interface ICompiledType
	{
		TypeClass Class { get; }

		/// <summary>The base type of a reference or subrange type; null for other types.</summary>
		ICompiledType DeRefType { get; }
	}

	/// <summary>A user defined type (a function block, a structure...): the signature that declares it.</summary>
	public interface IUserdefType : ICompiledType
	{
		/// <summary>The object guid of the declaring signature (ISignature.ObjectGuid).</summary>
		Guid SignatureId { get; }
	}

	/// <summary>The classes of the compiler's types.</summary>
	public enum TypeClass
	{
		Bool,
		Byte,
		Word,
		DWord,
		LWord,
		SInt,
		Int,
		DInt,
		LInt,
		USInt,
		UInt,
		UDInt,
		ULInt,
		Real,
		LReal,
		String,
		WString,
		Time,
		LTime,
		Date,
		DateAndTime,
		TimeOfDay,
		Userdef,
		Enum,
		Bit,
		Subrange,
		Reference,
	}

	/// <summary>The kinds of a variable declaration.</summary>
	[Flags]
	public enum VarFlag
	{
		VarNormal = 0,
		VarInput = 1,
		VarOutput = 2,
		VarLocal = 4,
	}

	/// <summary>The builder that the IDE's compiler hands out for creating language model objects.</summary>
	public interface ILanguageModelBuilder6
	{
		ISequenceStatement ParseInterfaceSnippet(string snippet, bool quickParse);

		ISequenceStatement2 ParseSTSnippet(string snippet, bool quickParse);

		ICompiledType ParseType(string type);

		ICompiledType ParseType(string type, bool quickParse);

		IExpression ParseExpression(IExprementPosition position, string text, bool quickParse, bool allowEmpty, out string errors);

		IExpression ParseExpression(string text, bool quickParse);

		IExprementPosition CreateExprementPosition(long position);

		void SetExprementPosition(IExprementPosition position, IExprement exprement);

		IOperatorExpression CreateOperatorExpression(IExprementPosition position, Operator op, List<IExpression> operands);

		IOperatorExpression CreateOperatorExpression(IExprementPosition position, Operator op, IExpression operand);

		IConversionExpression CreateConversionExpression(IExprementPosition position, TypeClass from, TypeClass to, IExpression expression);

		IVariableExpression2 CreateVariableExpression(IExprementPosition position, string name);

		IExpression CreateCompoAccessExpression(IExprementPosition position, IExpression compo, IVariableExpression2 member);

		IAssignmentExpression CreateAssignmentExpression(IExprementPosition position, IExpression lhs, IExpression rhs, Operator op);

		ICallExpression2 CreateCallExpression(IExprementPosition position, IExpression callee, IExpression instance, string method,
			List<IAssignmentExpression> inputs, List<IAssignmentExpression> outputs);

		IBaseExpression CreateSuperExpression(IExprementPosition position);

		IThisExpression CreateThisExpression(IExprementPosition position);

		IVariableReference CreateVariableReference(IExprementPosition position, IExpression variable);

		IHasTypeExpression CreateHasTypeExpression(IExprementPosition position, IVariableReference variable, ICompiledType type);

		IExpressionStatement CreateExpressionStatement(IExpression expression);

		ISequenceStatement2 CreateSequenceStatement(IExprementPosition position);

		IIfStatement CreateIfStatement(IExprementPosition position, IExpression condition, ISequenceStatement2 thenBlock);

		IIfStatement CreateIfStatement(IExprementPosition position, IExpression condition, ISequenceStatement2 thenBlock, ISequenceStatement2 elseBlock);

		IPragmaIfStatement CreatePragmaIfStatement(IExprementPosition position, IExpression condition, ISequenceStatement2 thenBlock, ISequenceStatement2 elseBlock);

		IJumpStatement CreateJumpStatement(IExprementPosition position, IExpression condition, string label);

		ILabelStatement CreateLabelStatement(IExprementPosition position, string label);

		IReturnStatement CreateReturnStatement(IExprementPosition position, IExpression condition);

		IStatement CreatePragmaStatement2(IExprementPosition position, string pragma);

		IPragmaStatement CreatePragmaAttributeStatement(IExprementPosition position, string name, string value);

		IStatement CreatePragmaAssertion(IExprementPosition position, IHasTypeExpression assertion, string error);

		IStatement CreateVariableDeclarationStatement(IExprementPosition position, string name, ICompiledType type, IExpression initialValue, string address);

		IVariableDeclarationListStatement CreateVariableDeclarationListStatement(IExprementPosition position, VarFlag flags, ISequenceStatement2 declarations);
	}

	/// <summary>The operators of the language model, and the type keywords that conversions name.</summary>
	public enum Operator
	{
		And,
		Or,
		Xor,
		Add,
		Sub,
		Mul,
		Div,
		Lt,
		Le,
		Gt,
		Ge,
		Eq,
		Ne,
		Sel,
		Limit,
		Mux,
		Conversion,
		Assignment,
		RefAssignment,
		RefSet,
		RefReset,
		Negation,
		ConversionByModifier,
		ConversionOperator,
		Super,
		This,
		Call,
		MethodCall,
		Instantiation,
		TypeBool,
		TypeByte,
		TypeWord,
		TypeDWord,
		TypeLWord,
		TypeSInt,
		TypeInt,
		TypeDInt,
		TypeLInt,
		TypeUSInt,
		TypeUInt,
		TypeUDInt,
		TypeULInt,
		TypeReal,
		TypeLReal,
		TypeString,
		TypeWString,
		TypeTime,
		TypeDate,
		TypeDateAndTime,
		TypeTimeOfDay,
	}
}
