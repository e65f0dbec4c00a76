// Stand-in for the IDE framework: the compiler's language model builder; it makes plain expression and statement objects that render as ST text,
// and reports the errors that the error pragmas of a language model give.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	/// <summary>
	/// Makes plain language model objects whose ToString() gives their IEC 61131-3 Structured Text. Nothing is really
	/// parsed, type checked or analysed: parsed texts are kept as given, and every object renders only its arguments.
	/// Statements end with ';', the statements of a sequence stand on separate lines ("\n"), and blocks are indented
	/// with one tab.
	/// </summary>
	public class LanguageModelBuilder : ILanguageModelBuilder6
	{
		private static readonly Dictionary<TypeClass, string> s_typeNames = new Dictionary<TypeClass, string>
		{
			[TypeClass.Bool] = "BOOL", [TypeClass.Byte] = "BYTE", [TypeClass.Word] = "WORD", [TypeClass.DWord] = "DWORD",
			[TypeClass.LWord] = "LWORD", [TypeClass.SInt] = "SINT", [TypeClass.Int] = "INT", [TypeClass.DInt] = "DINT",
			[TypeClass.LInt] = "LINT", [TypeClass.USInt] = "USINT", [TypeClass.UInt] = "UINT", [TypeClass.UDInt] = "UDINT",
			[TypeClass.ULInt] = "ULINT", [TypeClass.Real] = "REAL", [TypeClass.LReal] = "LREAL", [TypeClass.String] = "STRING",
			[TypeClass.WString] = "WSTRING", [TypeClass.Time] = "TIME", [TypeClass.LTime] = "LTIME", [TypeClass.Date] = "DATE",
			[TypeClass.DateAndTime] = "DT", [TypeClass.TimeOfDay] = "TOD",
		};

		// The operators that stand between their operands; any other operator is written like a call, e.g. SEL(g, a, b).
		private static readonly Dictionary<Operator, string> s_infixOperators = new Dictionary<Operator, string>
		{
			[Operator.And] = "AND", [Operator.Or] = "OR", [Operator.Xor] = "XOR", [Operator.Add] = "+", [Operator.Sub] = "-",
			[Operator.Mul] = "*", [Operator.Div] = "/", [Operator.Lt] = "<", [Operator.Le] = "<=", [Operator.Gt] = ">",
			[Operator.Ge] = ">=", [Operator.Eq] = "=", [Operator.Ne] = "<>", [Operator.Assignment] = ":=",
			[Operator.RefAssignment] = "REF=", [Operator.RefSet] = "S=", [Operator.RefReset] = "R=",
		};

		#region Parsing (the text is kept as given, trimmed; an expression's position pragma becomes its position)

		public ISequenceStatement ParseInterfaceSnippet(string snippet, bool quickParse)
			=> ParseSTSnippet(snippet, quickParse);

		public ISequenceStatement2 ParseSTSnippet(string snippet, bool quickParse)
		{
			var sequence = new SequenceStatement(null);
			sequence.AddStatement(new TextStatement(Trim(snippet)));
			return sequence;
		}

		public ICompiledType ParseType(string type)
			=> ParseType(type, false);

		public ICompiledType ParseType(string type, bool quickParse)
		{
			string name = Trim(type);
			if (name.Length == 0)
				return null;
			var elementary = s_typeNames.FirstOrDefault(t => string.Equals(t.Value, name, StringComparison.OrdinalIgnoreCase));
			return new CompiledType(elementary.Value != null ? elementary.Key : TypeClass.Userdef, name);
		}

		public IExpression ParseExpression(IExprementPosition position, string text, bool quickParse, bool allowEmpty, out string errors)
		{
			string kept = Trim(text);
			// A leading position pragma "{p 123}" gives the expression its position, as the compiler's parser does.
			if (kept.StartsWith("{p ", StringComparison.Ordinal) && kept.IndexOf('}') > 3
				&& long.TryParse(kept.Substring(3, kept.IndexOf('}') - 3), NumberStyles.Integer, CultureInfo.InvariantCulture, out long pragmaPosition))
			{
				position = position ?? new ExprementPosition(pragmaPosition);
				kept = kept.Substring(kept.IndexOf('}') + 1).Trim();
			}
			errors = kept.Length == 0 && !allowEmpty ? "An expression is expected." : null;
			if (errors != null)
				return null;
			// A boolean literal is a literal expression, which callers tell from other expressions.
			return kept == "TRUE" || kept == "FALSE" ? new LiteralExpression(position, kept) : (IExpression)new TextExpression(position, kept);
		}

		public IExpression ParseExpression(string text, bool quickParse)
			=> new TextExpression(null, Trim(text));

		#endregion

		#region Compiling (the compiler reports the errors that the error pragmas of a language model give)

		/// <summary>
		/// The errors that the compiler reports for a language model: one for each {error '...'} pragma in it, in sequences
		/// and IF blocks, with the pragma's text (its $' read as ') at the pragma's position.
		/// </summary>
		public static IEnumerable<IMessage> Compile(IStatement statement)
		{
			switch (statement)
			{
				case ISequenceStatement sequence:
					return sequence.Statements.SelectMany(Compile);
				case IfStatement ifStatement:
					return ifStatement.Blocks.SelectMany(Compile);
				case PragmaIfStatement pragmaIf:
					return pragmaIf.Blocks.SelectMany(Compile);
				case PragmaStatement pragma when pragma.Text.StartsWith("error '", StringComparison.Ordinal) && pragma.Text.EndsWith("'", StringComparison.Ordinal):
					string text = pragma.Text.Substring(7, pragma.Text.Length - 8).Replace("$'", "'");
					return new[] { new CompilerMessage(text, pragma.Position?.Position ?? -1, true, "LD", 0) };
				default:
					return Enumerable.Empty<IMessage>();
			}
		}

		#endregion

		#region Positions

		public IExprementPosition CreateExprementPosition(long position)
			=> new ExprementPosition(position);

		public void SetExprementPosition(IExprementPosition position, IExprement exprement)
		{
			if (exprement is Exprement made)
				made.Position = position;
		}

		#endregion

		#region Expressions

		public IOperatorExpression CreateOperatorExpression(IExprementPosition position, Operator op, List<IExpression> operands)
			=> new OperatorExpression(position, op, new List<IExpression>(operands));

		public IOperatorExpression CreateOperatorExpression(IExprementPosition position, Operator op, IExpression operand)
			=> new OperatorExpression(position, op, new List<IExpression> { operand });

		public IConversionExpression CreateConversionExpression(IExprementPosition position, TypeClass from, TypeClass to, IExpression expression)
			=> new ConversionExpression(position, from, to, expression);

		public IVariableExpression2 CreateVariableExpression(IExprementPosition position, string name)
			=> new VariableExpression(position, name);

		public IExpression CreateCompoAccessExpression(IExprementPosition position, IExpression compo, IVariableExpression2 member)
			=> new CompoAccessExpression(position, compo, member);

		public IAssignmentExpression CreateAssignmentExpression(IExprementPosition position, IExpression lhs, IExpression rhs, Operator op)
			=> new AssignmentExpression(position, lhs, rhs, op);

		public ICallExpression2 CreateCallExpression(IExprementPosition position, IExpression callee, IExpression instance, string method,
			List<IAssignmentExpression> inputs, List<IAssignmentExpression> outputs)
		{
			return new CallExpression(position, callee, instance, method, inputs, outputs);
		}

		public IBaseExpression CreateSuperExpression(IExprementPosition position)
			=> new SuperExpression(position);

		public IThisExpression CreateThisExpression(IExprementPosition position)
			=> new ThisExpression(position);

		public IVariableReference CreateVariableReference(IExprementPosition position, IExpression variable)
			=> new VariableReference(position, variable);

		public IHasTypeExpression CreateHasTypeExpression(IExprementPosition position, IVariableReference variable, ICompiledType type)
			=> new HasTypeExpression(position, variable, type);

		#endregion

		#region Statements

		public IExpressionStatement CreateExpressionStatement(IExpression expression)
			=> new ExpressionStatement(expression);

		public ISequenceStatement2 CreateSequenceStatement(IExprementPosition position)
			=> new SequenceStatement(position);

		public IIfStatement CreateIfStatement(IExprementPosition position, IExpression condition, ISequenceStatement2 thenBlock)
			=> new IfStatement(position, condition, thenBlock, null);

		public IIfStatement CreateIfStatement(IExprementPosition position, IExpression condition, ISequenceStatement2 thenBlock, ISequenceStatement2 elseBlock)
			=> new IfStatement(position, condition, thenBlock, elseBlock);

		public IPragmaIfStatement CreatePragmaIfStatement(IExprementPosition position, IExpression condition, ISequenceStatement2 thenBlock, ISequenceStatement2 elseBlock)
			=> new PragmaIfStatement(position, condition, thenBlock, elseBlock);

		public IJumpStatement CreateJumpStatement(IExprementPosition position, IExpression condition, string label)
			=> new JumpStatement(position, condition, label);

		public ILabelStatement CreateLabelStatement(IExprementPosition position, string label)
			=> new LabelStatement(position, label);

		public IReturnStatement CreateReturnStatement(IExprementPosition position, IExpression condition)
			=> new ReturnStatement(position, condition);

		public IStatement CreatePragmaStatement2(IExprementPosition position, string pragma)
			=> new PragmaStatement(position, pragma);

		public IPragmaStatement CreatePragmaAttributeStatement(IExprementPosition position, string name, string value)
			=> new PragmaAttributeStatement(position, name, value);

		public IStatement CreatePragmaAssertion(IExprementPosition position, IHasTypeExpression assertion, string error)
			=> new PragmaAssertion(position, assertion, error);

		public IStatement CreateVariableDeclarationStatement(IExprementPosition position, string name, ICompiledType type, IExpression initialValue, string address)
			=> new VariableDeclarationStatement(position, name, type, initialValue, address);

		public IVariableDeclarationListStatement CreateVariableDeclarationListStatement(IExprementPosition position, VarFlag flags, ISequenceStatement2 declarations)
			=> new VariableDeclarationListStatement(position, flags, declarations);

		#endregion

		#region Rendering helpers

		private static string Trim(string text)
		{
			return (text ?? string.Empty).Trim();
		}

		private static string TypeName(TypeClass type)
		{
			return s_typeNames.TryGetValue(type, out string name) ? name : "USERDEF";
		}

		private static string Symbol(Operator op)
		{
			return s_infixOperators.TryGetValue(op, out string symbol) ? symbol : op.ToString().ToUpperInvariant();
		}

		/// <summary>The lines of a block, each indented by one tab and ended by "\n"; empty for an empty block.</summary>
		private static string Block(ISequenceStatement block)
		{
			string text = block?.ToString();
			return string.IsNullOrEmpty(text) ? string.Empty : "\t" + text.Replace("\n", "\n\t") + "\n";
		}

		// A conditional jump or return is written as "IF cond THEN JMP L2; END_IF;" on one line.
		private static string Conditional(IExpression condition, string statement)
		{
			return condition == null ? statement : $"IF {condition} THEN {statement} END_IF;";
		}

		#endregion

		#region The objects made

		private sealed class ExprementPosition : IExprementPosition
		{
			public ExprementPosition(long position) { Position = position; }
			public long Position { get; }
			public override string ToString() => Position.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>Base of every expression and statement made here; it keeps its position.</summary>
		private abstract class Exprement : IExprement
		{
			protected Exprement(IExprementPosition position) { Position = position; }
			public IExprementPosition Position { get; set; }
		}

		/// <summary>A parsed expression: its text as given.</summary>
		private sealed class TextExpression : Exprement, IExpression
		{
			private readonly string _text;
			public TextExpression(IExprementPosition position, string text) : base(position) { _text = text; }

			// A parsed text with a blank in it may hold operators, so an operator puts it in parentheses.
			public bool IsCompound => _text.Any(char.IsWhiteSpace);
			public override string ToString() => _text;
		}

		private sealed class LiteralExpression : Exprement, ILiteralExpression
		{
			private readonly string _text;
			public LiteralExpression(IExprementPosition position, string text) : base(position) { _text = text; }
			public override string ToString() => _text;
		}

		private sealed class VariableExpression : Exprement, IVariableExpression2
		{
			private readonly string _name;
			public VariableExpression(IExprementPosition position, string name) : base(position) { _name = name; }
			public override string ToString() => _name;
		}

		private sealed class OperatorExpression : Exprement, IOperatorExpression
		{
			private readonly Operator _op;
			private readonly List<IExpression> _operands;

			public OperatorExpression(IExprementPosition position, Operator op, List<IExpression> operands)
				: base(position) { _op = op; _operands = operands; }
			private bool IsInfix => _operands.Count > 1 && s_infixOperators.ContainsKey(_op);

			public override string ToString()
			{
				if (_op == Operator.Negation && _operands.Count == 1)
					return "NOT " + Operand(0);
				if (!s_infixOperators.ContainsKey(_op))
					return $"{Symbol(_op)}({string.Join(", ", _operands)})";
				return string.Join($" {Symbol(_op)} ", _operands.Select((operand, i) => Operand(i)));
			}

			// An operand is put in parentheses if it is an infix expression of another operator, a right operand of
			// the same non-associative operator, or a parsed text that may be compound.
			private string Operand(int index)
			{
				IExpression operand = _operands[index];
				bool parenthesize = (operand is OperatorExpression inner && inner.IsInfix
						&& (inner._op != _op || (index > 0 && (_op == Operator.Sub || _op == Operator.Div))))
					|| (operand is TextExpression text && text.IsCompound);
				return parenthesize ? $"({operand})" : $"{operand}";
			}
		}

		private sealed class ConversionExpression : Exprement, IConversionExpression
		{
			private readonly TypeClass _from;
			private readonly TypeClass _to;
			private readonly IExpression _expression;

			public ConversionExpression(IExprementPosition position, TypeClass from, TypeClass to, IExpression expression)
				: base(position) { _from = from; _to = to; _expression = expression; }
			public override string ToString() => $"{TypeName(_from)}_TO_{TypeName(_to)}({_expression})";
		}

		private sealed class CompoAccessExpression : Exprement, IExpression
		{
			private readonly IExpression _compo;
			private readonly IVariableExpression2 _member;

			public CompoAccessExpression(IExprementPosition position, IExpression compo, IVariableExpression2 member)
				: base(position) { _compo = compo; _member = member; }
			public override string ToString() => $"{_compo}.{_member}";
		}

		private sealed class AssignmentExpression : Exprement, IAssignmentExpression
		{
			public AssignmentExpression(IExprementPosition position, IExpression lhs, IExpression rhs, Operator op)
				: base(position) { Lhs = lhs; Rhs = rhs; Op = op; }
			public IExpression Lhs { get; }
			public IExpression Rhs { get; }
			public Operator Op { get; }
			public override string ToString() => $"{Lhs} {Symbol(Op)} {Rhs}";
		}

		/// <summary>
		/// A call: "instance.method(...)" if an instance is given, else "callee(...)" (with ".method" if given). Inputs are
		/// written as they render (IN := x), outputs as "formal => actual".
		/// </summary>
		private sealed class CallExpression : Exprement, ICallExpression2
		{
			private readonly string _target;
			private readonly List<IAssignmentExpression> _inputs;
			private readonly List<IAssignmentExpression> _outputs;

			public CallExpression(IExprementPosition position, IExpression callee, IExpression instance, string method,
				List<IAssignmentExpression> inputs, List<IAssignmentExpression> outputs) : base(position)
			{
				_target = (instance ?? callee) + (string.IsNullOrEmpty(method) ? string.Empty : "." + method);
				_inputs = new List<IAssignmentExpression>(inputs ?? Enumerable.Empty<IAssignmentExpression>());
				_outputs = new List<IAssignmentExpression>(outputs ?? Enumerable.Empty<IAssignmentExpression>());
			}

			public override string ToString()
			{
				var arguments = _inputs.Where(a => a != null).Select(a => a.ToString())
					.Concat(_outputs.Where(a => a != null).Select(a => a is AssignmentExpression o ? $"{o.Lhs} => {o.Rhs}" : a.ToString()));
				return $"{_target}({string.Join(", ", arguments)})";
			}
		}

		private sealed class SuperExpression : Exprement, IBaseExpression
		{
			public SuperExpression(IExprementPosition position) : base(position) { }
			public override string ToString() => "SUPER";
		}

		private sealed class ThisExpression : Exprement, IThisExpression
		{
			public ThisExpression(IExprementPosition position) : base(position) { }
			public override string ToString() => "THIS";
		}

		private sealed class VariableReference : IVariableReference
		{
			private readonly IExpression _variable;
			public VariableReference(IExprementPosition position, IExpression variable) { Position = position; _variable = variable; }
			public IExprementPosition Position { get; }
			public override string ToString() => $"{_variable}";
		}

		private sealed class HasTypeExpression : Exprement, IHasTypeExpression
		{
			private readonly IVariableReference _variable;
			private readonly ICompiledType _type;

			public HasTypeExpression(IExprementPosition position, IVariableReference variable, ICompiledType type)
				: base(position) { _variable = variable; _type = type; }
			public override string ToString() => $"hastype({_variable}, {_type})";
		}

		private sealed class CompiledType : ICompiledType
		{
			private readonly string _name;
			public CompiledType(TypeClass typeClass, string name) { Class = typeClass; _name = name; }
			public TypeClass Class { get; }
			public ICompiledType DeRefType => null;
			public override string ToString() => _name;
		}

		private sealed class SequenceStatement : Exprement, ISequenceStatement2
		{
			private readonly List<IStatement> _statements = new List<IStatement>();
			public SequenceStatement(IExprementPosition position) : base(position) { }
			public IEnumerable<IStatement> Statements => _statements;
			public void AddStatement(IStatement statement) => _statements.Add(statement);

			public override string ToString() =>
				string.Join("\n", _statements.Select(s => s?.ToString()).Where(text => !string.IsNullOrEmpty(text)));
		}

		/// <summary>A parsed snippet: its text as given.</summary>
		private sealed class TextStatement : Exprement, IStatement
		{
			private readonly string _text;
			public TextStatement(string text) : base(null) { _text = text; }
			public override string ToString() => _text;
		}

		private sealed class ExpressionStatement : Exprement, IExpressionStatement
		{
			private readonly IExpression _expression;
			public ExpressionStatement(IExpression expression) : base(null) { _expression = expression; }
			public override string ToString() => $"{_expression};";
		}

		private sealed class IfStatement : Exprement, IIfStatement
		{
			private readonly IExpression _condition;
			private readonly ISequenceStatement2 _then;
			private readonly ISequenceStatement2 _else;

			public IfStatement(IExprementPosition position, IExpression condition, ISequenceStatement2 thenBlock, ISequenceStatement2 elseBlock)
				: base(position) { _condition = condition; _then = thenBlock; _else = elseBlock; }

			public ISequenceStatement2[] Blocks => new[] { _then, _else };

			public override string ToString() =>
				$"IF {_condition} THEN\n{Block(_then)}" + (_else == null ? string.Empty : $"ELSE\n{Block(_else)}") + "END_IF;";
		}

		private sealed class PragmaIfStatement : Exprement, IPragmaIfStatement
		{
			private readonly IExpression _condition;
			private readonly ISequenceStatement2 _then;
			private readonly ISequenceStatement2 _else;

			public PragmaIfStatement(IExprementPosition position, IExpression condition, ISequenceStatement2 thenBlock, ISequenceStatement2 elseBlock)
				: base(position) { _condition = condition; _then = thenBlock; _else = elseBlock; }

			public ISequenceStatement2[] Blocks => new[] { _then, _else };

			public override string ToString() =>
				$"{{IF {_condition}}}\n{Block(_then)}" + (_else == null ? string.Empty : $"{{ELSE}}\n{Block(_else)}") + "{END_IF}";
		}

		private sealed class JumpStatement : Exprement, IJumpStatement
		{
			private readonly IExpression _condition;
			private readonly string _label;

			public JumpStatement(IExprementPosition position, IExpression condition, string label)
				: base(position) { _condition = condition; _label = label; }
			public override string ToString() => Conditional(_condition, $"JMP {_label};");
		}

		private sealed class LabelStatement : Exprement, ILabelStatement
		{
			private readonly string _label;
			public LabelStatement(IExprementPosition position, string label) : base(position) { _label = label; }
			public override string ToString() => $"{_label}:";
		}

		private sealed class ReturnStatement : Exprement, IReturnStatement
		{
			private readonly IExpression _condition;
			public ReturnStatement(IExprementPosition position, IExpression condition) : base(position) { _condition = condition; }
			public override string ToString() => Conditional(_condition, "RETURN;");
		}

		/// <summary>A pragma, written as "{body}".</summary>
		private abstract class Pragma : Exprement, IPragmaStatement
		{
			protected Pragma(IExprementPosition position) : base(position) { }
			protected abstract string Body { get; }
			public override string ToString() => "{" + Body + "}";
		}

		private sealed class PragmaStatement : Pragma
		{
			public PragmaStatement(IExprementPosition position, string text) : base(position) { Text = text; }
			public string Text { get; }
			protected override string Body => Text;
		}

		private sealed class PragmaAttributeStatement : Pragma
		{
			private readonly string _name;
			private readonly string _value;

			public PragmaAttributeStatement(IExprementPosition position, string name, string value)
				: base(position) { _name = name; _value = value; }
			protected override string Body => _value == null ? $"attribute '{_name}'" : $"attribute '{_name}' := '{_value}'";
		}

		/// <summary>An assertion pragma: {assert(hastype(x, T), 'error')}, with the quotes of the error escaped by '$'.</summary>
		private sealed class PragmaAssertion : Pragma
		{
			private readonly IHasTypeExpression _assertion;
			private readonly string _error;

			public PragmaAssertion(IExprementPosition position, IHasTypeExpression assertion, string error)
				: base(position) { _assertion = assertion; _error = error; }
			protected override string Body => $"assert({_assertion}, '{(_error ?? string.Empty).Replace("'", "$'")}')";
		}

		private sealed class VariableDeclarationStatement : Exprement, IStatement
		{
			private readonly string _name;
			private readonly ICompiledType _type;
			private readonly IExpression _initialValue;
			private readonly string _address;

			public VariableDeclarationStatement(IExprementPosition position, string name, ICompiledType type, IExpression initialValue, string address)
				: base(position) { _name = name; _type = type; _initialValue = initialValue; _address = address; }

			public override string ToString() =>
				_name + (string.IsNullOrEmpty(_address) ? string.Empty : " AT " + _address) + $" : {_type}"
				+ (_initialValue == null ? string.Empty : $" := {_initialValue}") + ";";
		}

		private sealed class VariableDeclarationListStatement : Exprement, IVariableDeclarationListStatement
		{
			private readonly VarFlag _flags;
			private readonly ISequenceStatement2 _declarations;

			public VariableDeclarationListStatement(IExprementPosition position, VarFlag flags, ISequenceStatement2 declarations)
				: base(position) { _flags = flags; _declarations = declarations; }
			private string Keyword => _flags == VarFlag.VarInput ? "VAR_INPUT" : _flags == VarFlag.VarOutput ? "VAR_OUTPUT" : "VAR";
			public override string ToString() => $"{Keyword}\n{Block(_declarations)}END_VAR";
		}

		#endregion
	}
}
