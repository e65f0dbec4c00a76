// Stand-in for the IDE framework: the compiler's variable references, which monitoring resolves from expressions,
// the plain expressions and types a caller declares them with, and the converter of values to IEC literal text.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	public enum VarRefFlag
	{
		Undefined,
		Constant,
		ConstantOrAlias,
	}

	/// <summary>Where a variable lies in the PLC's memory.</summary>
	public interface IAddressInfo
	{
	}

	/// <summary>An address that is not one plain memory area.</summary>
	public interface IComplexAddressInfo : IAddressInfo
	{
	}

	/// <summary>A variable reference: an expression resolved in a compiled application.</summary>
	public interface IVarRef
	{
		Guid ApplicationGuid { get; }

		IExpression2 WatchExpression { get; }

		/// <summary>The value of a constant or literal; null for other references.</summary>
		object ConstantValue { get; }

		IAddressInfo AddressInfo { get; }

		bool GetFlag(VarRefFlag flag);
	}

	/// <summary>The number base in which integer values are shown.</summary>
	public enum DisplayMode
	{
		Binary,
		Decimal,
		Hexadecimal,
	}

	public interface IConverterToIEC
	{
		string GetLiteralText(object value, TypeClass typeClass);
	}

	/// <summary>A variable reference as a caller declares it.</summary>
	public sealed class VarRef : IVarRef
	{
		private readonly HashSet<VarRefFlag> _flags;

		public VarRef(Guid applicationGuid, IExpression2 watchExpression, params VarRefFlag[] flags)
		{
			ApplicationGuid = applicationGuid;
			WatchExpression = watchExpression;
			_flags = new HashSet<VarRefFlag>(flags ?? new VarRefFlag[0]);
		}

		public Guid ApplicationGuid { get; }

		public IExpression2 WatchExpression { get; }

		public object ConstantValue { get; set; }

		public IAddressInfo AddressInfo { get; set; }

		public bool GetFlag(VarRefFlag flag)
		{
			return _flags.Contains(flag);
		}
	}

	/// <summary>An expression as a caller declares it: its text, type, whether it is a literal, and the variable it names.</summary>
	public sealed class WatchExpression : IExpression3
	{
		private readonly string _text;

		public WatchExpression(string text, ICompiledType type, bool isLiteral = false)
		{
			_text = text;
			Type = type;
			IsLiteral = isLiteral;
		}

		public IExprementPosition Position => null;

		public ICompiledType Type { get; }

		public bool IsLiteral { get; }

		public IVariable Variable { get; set; }

		/// <summary>The variable given to the expression; the scope is not searched.</summary>
		public IVariable GetVariable(IScope scope)
		{
			return Variable;
		}

		public override string ToString() => _text;
	}

	/// <summary>A type as a caller declares it; its text is its name.</summary>
	public sealed class CompiledType : ICompiledType
	{
		private readonly string _name;

		public CompiledType(TypeClass typeClass, string name, ICompiledType deRefType = null)
		{
			Class = typeClass;
			_name = name;
			DeRefType = deRefType;
		}

		public TypeClass Class { get; }

		public ICompiledType DeRefType { get; }

		public override string ToString() => _name;
	}

	/// <summary>A user defined type as a caller declares it: its name and its signature's object guid.</summary>
	public sealed class UserdefType : IUserdefType
	{
		private readonly string _name;

		public UserdefType(string name, Guid signatureId)
		{
			_name = name;
			SignatureId = signatureId;
		}

		public TypeClass Class => TypeClass.Userdef;

		public ICompiledType DeRefType => null;

		public Guid SignatureId { get; }

		public override string ToString() => _name;
	}

	/// <summary>
	/// Writes a value as IEC literal text: booleans as TRUE/FALSE, integers in the display mode's base (binary and
	/// hexadecimal show the bits of the value's width, with 2#/16# when bWithRadixPrefix), reals round-trip, and
	/// anything else with its invariant text. bUpperCase writes the keywords and hexadecimal digits in upper case.
	/// </summary>
	public sealed class ConverterToIEC : IConverterToIEC
	{
		private readonly bool _withRadixPrefix;
		private readonly bool _upperCase;
		private readonly DisplayMode _displayMode;

		public ConverterToIEC(bool bWithRadixPrefix, bool bUpperCase, DisplayMode displayMode)
		{
			_withRadixPrefix = bWithRadixPrefix;
			_upperCase = bUpperCase;
			_displayMode = displayMode;
		}

		public string GetLiteralText(object value, TypeClass typeClass)
		{
			ulong bits;
			switch (value)
			{
				case bool b:
					return _upperCase ? (b ? "TRUE" : "FALSE") : (b ? "true" : "false");
				case float _:
				case double _:
					return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
				case sbyte v: bits = (byte)v; break;
				case byte v: bits = v; break;
				case short v: bits = (ushort)v; break;
				case ushort v: bits = v; break;
				case int v: bits = (uint)v; break;
				case uint v: bits = v; break;
				case long v: bits = unchecked((ulong)v); break;
				case ulong v: bits = v; break;
				default:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			switch (_displayMode)
			{
				case DisplayMode.Binary:
					return (_withRadixPrefix ? "2#" : "") + Convert.ToString(unchecked((long)bits), 2);
				case DisplayMode.Hexadecimal:
					return (_withRadixPrefix ? "16#" : "") + bits.ToString(_upperCase ? "X" : "x", CultureInfo.InvariantCulture);
				default:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}
}
