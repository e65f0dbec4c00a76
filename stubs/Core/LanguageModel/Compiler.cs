// Stand-in for the IDE framework: the compiler's symbols (signatures and their variables), its scanner and its
// language model manager. It holds what the host or a test declares into it and answers from that alone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	/// <summary>A declared variable of a signature.</summary>
	public interface IVariable
	{
		string OrgName { get; }

		string Type { get; }

		string Comment { get; }

		string Address { get; }

		/// <summary>True when the variable has all of the given flags. A VAR_INPUT has VarInput and VarLocal, a VAR_OUTPUT VarOutput and VarLocal.</summary>
		bool HasFlag(VarFlag flag);

		bool HasAttribute(string attribute);

		/// <summary>The value of an attribute pragma of the variable; null when it has no such attribute.</summary>
		string GetAttributeValue(string attribute);

		/// <summary>The declared type, e.g. an IUserdefType for a function block instance; null when not given.</summary>
		ICompiledType OriginalType { get; }
	}

	/// <summary>The kinds of a signature.</summary>
	public enum SignatureKind
	{
		Function,
		FunctionBlock,
		Program,
		Method,
	}

	public enum SignatureFlag
	{
		IsFB,
	}

	/// <summary>The signature of a POU: its name and its variables.</summary>
	public interface ISignature
	{
		Guid ObjectGuid { get; }

		string LibraryPath { get; }

		string Name { get; }

		SignatureKind Kind { get; }

		IVariable[] Variables { get; }

		bool GetFlag(SignatureFlag flag);

		/// <summary>The value of an attribute pragma of the signature; null when it has no such attribute.</summary>
		string GetAttributeValue(string attribute);
	}

	/// <summary>A scope of a compiled application: the signatures visible in it.</summary>
	public interface IScope
	{
		/// <summary>The signature with the given id (its object guid), or null.</summary>
		ISignature this[Guid signatureId] { get; }
	}

	/// <summary>The compiler's context of one application.</summary>
	public interface ICompileContext
	{
		IScope CreateGlobalIScope();
	}

	/// <summary>The compile context of an application: its global scope holds the signatures given to it.</summary>
	public sealed class CompileContext : ICompileContext, IScope
	{
		private readonly ISignature[] _signatures;

		public CompileContext(params ISignature[] signatures)
		{
			_signatures = signatures ?? new ISignature[0];
		}

		public ISignature this[Guid signatureId] => _signatures.FirstOrDefault(s => s.ObjectGuid == signatureId);

		public IScope CreateGlobalIScope()
		{
			return this;
		}
	}

	public static class CompileAttributes
	{
		public const string ATTRIBUTE_HIDE = "hide";
	}

	public interface IToken
	{
		string Text { get; }
	}

	public interface IScanner
	{
		bool GetNext(out IToken token);

		bool GetConversion(IToken token, out Operator from, out Operator to);

		string GetOperatorText(Operator op);
	}

	public sealed class Variable : IVariable
	{
		private readonly Dictionary<string, string> _attributes;

		public Variable(string name, string type, VarFlag flags, string comment = "", string address = "", params string[] attributes)
		{
			OrgName = name;
			Type = type;
			Flags = flags;
			Comment = comment ?? string.Empty;
			Address = address ?? string.Empty;
			_attributes = (attributes ?? new string[0]).Distinct(StringComparer.OrdinalIgnoreCase)
				.ToDictionary(a => a, a => string.Empty, StringComparer.OrdinalIgnoreCase);
		}

		public string OrgName { get; }

		public string Type { get; }

		public VarFlag Flags { get; }

		public string Comment { get; }

		public string Address { get; }

		public bool HasFlag(VarFlag flag)
		{
			return (Flags & flag) == flag;
		}

		public bool HasAttribute(string attribute)
		{
			return _attributes.ContainsKey(attribute);
		}

		public ICompiledType OriginalType { get; set; }

		/// <summary>Gives the variable an attribute with a value, e.g. 'displaymode' := 'hex'.</summary>
		public void SetAttributeValue(string attribute, string value)
		{
			_attributes[attribute] = value;
		}

		public string GetAttributeValue(string attribute)
		{
			return _attributes.TryGetValue(attribute, out var value) ? value : null;
		}
	}

	public sealed class Signature : ISignature
	{
		public Signature(string name, SignatureKind kind, params IVariable[] variables)
		{
			Name = name;
			Kind = kind;
			Variables = variables ?? new IVariable[0];
			ObjectGuid = Guid.NewGuid();
			LibraryPath = string.Empty;
		}

		public Guid ObjectGuid { get; }

		public string LibraryPath { get; set; }

		public string Name { get; }

		public SignatureKind Kind { get; }

		public IVariable[] Variables { get; }

		private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public bool GetFlag(SignatureFlag flag)
		{
			return flag == SignatureFlag.IsFB && Kind == SignatureKind.FunctionBlock;
		}

		/// <summary>Gives the signature an attribute with a value, e.g. 'displaymode' := 'hex'.</summary>
		public void SetAttributeValue(string attribute, string value)
		{
			_attributes[attribute] = value;
		}

		public string GetAttributeValue(string attribute)
		{
			return _attributes.TryGetValue(attribute, out var value) ? value : null;
		}
	}

	/// <summary>Splits a text into identifier tokens and reads the IEC conversion names such as INT_TO_REAL.</summary>
	public sealed class Scanner : IScanner
	{
		private static readonly Dictionary<Operator, string> s_typeNames = new Dictionary<Operator, string>
		{
			[Operator.TypeBool] = "BOOL", [Operator.TypeByte] = "BYTE", [Operator.TypeWord] = "WORD", [Operator.TypeDWord] = "DWORD",
			[Operator.TypeLWord] = "LWORD", [Operator.TypeSInt] = "SINT", [Operator.TypeInt] = "INT", [Operator.TypeDInt] = "DINT",
			[Operator.TypeLInt] = "LINT", [Operator.TypeUSInt] = "USINT", [Operator.TypeUInt] = "UINT", [Operator.TypeUDInt] = "UDINT",
			[Operator.TypeULInt] = "ULINT", [Operator.TypeReal] = "REAL", [Operator.TypeLReal] = "LREAL", [Operator.TypeString] = "STRING",
			[Operator.TypeWString] = "WSTRING", [Operator.TypeTime] = "TIME", [Operator.TypeDate] = "DATE", [Operator.TypeDateAndTime] = "DT",
			[Operator.TypeTimeOfDay] = "TOD",
		};

		private readonly Queue<string> _tokens;

		public Scanner(string text)
		{
			_tokens = new Queue<string>(Regex.Matches(text ?? string.Empty, @"[A-Za-z_][A-Za-z0-9_]*").Cast<Match>().Select(m => m.Value));
		}

		private sealed class Token : IToken
		{
			public string Text { get; set; }
		}

		public bool GetNext(out IToken token)
		{
			token = _tokens.Count > 0 ? new Token { Text = _tokens.Dequeue() } : null;
			return token != null;
		}

		public bool GetConversion(IToken token, out Operator from, out Operator to)
		{
			from = to = Operator.Conversion;
			var parts = token?.Text.ToUpperInvariant().Split(new[] { "_TO_" }, StringSplitOptions.None);
			if (parts == null || parts.Length != 2)
				return false;
			var fromType = s_typeNames.FirstOrDefault(t => t.Value == parts[0]);
			var toType = s_typeNames.FirstOrDefault(t => t.Value == parts[1]);
			if (fromType.Value == null || toType.Value == null)
				return false;
			from = fromType.Key;
			to = toType.Key;
			return true;
		}

		public string GetOperatorText(Operator op)
		{
			return s_typeNames.TryGetValue(op, out var name) ? name : op.ToString().ToUpperInvariant();
		}
	}

	/// <summary>
	/// The IDE's language model manager: the signatures declared in each project, the positions of each compiled
	/// application that take a breakpoint, the variable references and compile contexts declared for the online
	/// applications, and the factories of scanners, builders and value converters.
	/// </summary>
	public sealed class LanguageModelManager
	{
		private readonly Dictionary<int, List<ISignature>> _signatures = new Dictionary<int, List<ISignature>>();
		private readonly HashSet<Tuple<Guid, Guid, long>> _breakpointPositions = new HashSet<Tuple<Guid, Guid, long>>();
		private readonly List<DeclaredVarRef> _varRefs = new List<DeclaredVarRef>();
		private readonly Dictionary<Guid, ICompileContext> _compileContexts = new Dictionary<Guid, ICompileContext>();

		/// <summary>A declared variable reference: where it resolves (an instance path, or null for the whole
		/// application) and, for flow control, the position it is bound to.</summary>
		private sealed class DeclaredVarRef
		{
			public string InstancePath;
			public long? FlowPosition;
			public IVarRef VarRef;
		}

		/// <summary>The one manager of the running IDE.</summary>
		public static LanguageModelManager Instance { get; } = new LanguageModelManager();

		public void Declare(int projectHandle, ISignature signature)
		{
			if (!_signatures.TryGetValue(projectHandle, out var list))
				_signatures[projectHandle] = list = new List<ISignature>();
			list.RemoveAll(s => string.Equals(s.Name, signature.Name, StringComparison.OrdinalIgnoreCase));
			list.Add(signature);
		}

		public void Clear()
		{
			_signatures.Clear();
			_breakpointPositions.Clear();
			_varRefs.Clear();
			_compileContexts.Clear();
		}

		public ISignature FindSignature(int projectHandle, string name)
		{
			return _signatures.TryGetValue(projectHandle, out var list)
				? list.FirstOrDefault(s => string.Equals(s.Name, name?.Trim(), StringComparison.OrdinalIgnoreCase))
				: null;
		}

		public ISignature FindSignature(int projectHandle, Guid objectGuid)
		{
			return _signatures.TryGetValue(projectHandle, out var list) ? list.FirstOrDefault(s => s.ObjectGuid == objectGuid) : null;
		}

		public IScanner CreateScanner(string text, bool includeComments, bool includePragmas, bool includeWhitespace, bool allowLocations)
		{
			return new Scanner(text);
		}

		public ILanguageModelBuilder6 CreateLanguageModelBuilder()
		{
			return new LanguageModelBuilder();
		}

		public void DeclareBreakpointPosition(Guid applicationGuid, Guid objectGuid, long position)
		{
			_breakpointPositions.Add(Tuple.Create(applicationGuid, objectGuid, position));
		}

		public bool IsBreakpointPosition(Guid applicationGuid, Guid objectGuid, long position)
		{
			return _breakpointPositions.Contains(Tuple.Create(applicationGuid, objectGuid, position));
		}

		/// <summary>
		/// Declares the variable reference that an expression (varRef.WatchExpression) gives in an instance path,
		/// or, with a null instance path, in its whole application (varRef.ApplicationGuid).
		/// </summary>
		public void DeclareVarReference(string instancePath, IVarRef varRef)
		{
			_varRefs.Add(new DeclaredVarRef { InstancePath = instancePath, VarRef = varRef });
		}

		/// <summary>Declares the variable reference that an expression gives in an instance path at one position, for flow control.</summary>
		public void DeclareFlowVarReference(string instancePath, long position, IVarRef varRef)
		{
			_varRefs.Add(new DeclaredVarRef { InstancePath = instancePath, FlowPosition = position, VarRef = varRef });
		}

		public void DeclareCompileContext(Guid applicationGuid, ICompileContext compileContext)
		{
			_compileContexts[applicationGuid] = compileContext;
		}

		/// <summary>The reference declared for the expression in the instance path, or null.</summary>
		public IVarRef GetVarReference(string expression, string instancePath)
		{
			return FindVarRef(expression, d => d.FlowPosition == null && d.InstancePath != null
				&& string.Equals(d.InstancePath, instancePath, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The reference declared for the expression in the whole application, or null.</summary>
		public IVarRef GetVarReference(Guid applicationGuid, string expression)
		{
			return FindVarRef(expression, d => d.FlowPosition == null && d.InstancePath == null && d.VarRef.ApplicationGuid == applicationGuid);
		}

		/// <summary>The reference declared for the expression in the instance path at the position, or null.</summary>
		public IVarRef GetFlowVarReference(string expression, string instancePath, long position)
		{
			return FindVarRef(expression, d => d.FlowPosition == position
				&& string.Equals(d.InstancePath, instancePath, StringComparison.OrdinalIgnoreCase));
		}

		public ICompileContext GetCompileContext(Guid applicationGuid)
		{
			return _compileContexts.TryGetValue(applicationGuid, out var context) ? context : null;
		}

		public IConverterToIEC GetConverterToIEC(bool bWithRadixPrefix, bool bUpperCase, DisplayMode displayMode)
		{
			return new ConverterToIEC(bWithRadixPrefix, bUpperCase, displayMode);
		}

		private IVarRef FindVarRef(string expression, Func<DeclaredVarRef, bool> where)
		{
			return _varRefs.LastOrDefault(d => where(d)
				&& string.Equals(d.VarRef.WatchExpression?.ToString().Trim(), expression?.Trim(), StringComparison.OrdinalIgnoreCase))?.VarRef;
		}
	}
}
