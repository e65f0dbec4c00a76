using System;
using System.Diagnostics;
using System.Text;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>A block contains a block type, an instance and a list of inputs and outputs.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Block : ILadderElement
	{
		/// <summary>A version of the constructor that adds the CallType.</summary>
		/// <param name="blockType">The type of block. Has influence on parameter list and generated code, might be a function name.</param>
		/// <param name="instance">Evaluates to an instance, such as the name of a function block instance. Might be <see cref="Operand.Void"/>, but must not be null.</param>
		/// <param name="callType">The CallType.</param>
		/// <param name="inputs">Inputs; optional.</param>
		/// <param name="outputs">Outputs; optional.</param>
		/// <param name="en">Whether to have an EN input.</param>
		/// <param name="eno">Whether to have an ENO output.</param>
		public Block(string blockType, Operand instance, CallType callType, Input[] inputs, Output[] outputs, bool en, bool eno)
			: this(blockType, instance, inputs, outputs, en, eno)
		{
			// Runs after the chained constructor, so every other property is already set when
			// CallType is assigned.
			CallType = callType;
		}

		/// <summary>Constructor.</summary>
		/// <param name="blockType">The type of block. Has influence on parameter list and generated code, might be a function name.</param>
		/// <param name="instance">Evaluates to an instance, such as the name of a function block instance. Might be <see cref="Operand.Void"/>, but must not be null.</param>
		/// <param name="inputs">Inputs; optional.</param>
		/// <param name="outputs">Outputs; optional.</param>
		/// <param name="en">Whether to have an EN input.</param>
		/// <param name="eno">Whether to have an ENO output.</param>
		public Block(string blockType, Operand instance, Input[] inputs, Output[] outputs, bool en, bool eno)
		{
			BlockType = blockType?.Trim() ?? string.Empty;
			// Clean drops the instance modifier. Clean also turns null into an empty operand, so a
			// null instance does not throw here.
			Instance = Operand.Clean(instance);
			Inputs = ArraySanitizer.SanitizeArray(inputs);
			Outputs = ArraySanitizer.SanitizeArray(outputs);
			// EN is kept only when requested and the first input pin is really named EN,
			// case-insensitively.
			En = (Inputs.Length > 0 && Inputs[0].Pin.Name.ToUpperInvariant() == "EN") && en;
			// ENO also needs EN to be true, so a block can never have ENO without EN.
			Eno = (Outputs.Length > 0 && Outputs[0].Pin.Name.ToUpperInvariant() == "ENO" && En) && eno;
		}

		/// <summary>Type of block (function name).</summary>
		public string BlockType { get; }

		/// <summary>Name of the instance. Optional (for functions).</summary>
		public Operand Instance { get; }

		/// <summary>Calltype of the instance. Optional (for functions).</summary>
		public CallType CallType { get; }

		/// <summary>Inputs. Sparse array.</summary>
		public Input[] Inputs { get; }

		/// <summary>Outputs. Sparse array.</summary>
		public Output[] Outputs { get; }

		/// <summary>Whether to have an EN input pin.</summary>
		public bool En { get; }

		/// <summary>Whether to have an ENO output pin.</summary>
		public bool Eno { get; }

		/// <summary>Formats this instance as human-readable representation.</summary>
		/// <returns>The formatted string.</returns>
		public override string ToString()
		{
			var buffer = new StringBuilder();
			buffer.Append("[" + BlockType);
			// The instance is shown only when its expression is non-empty; because of Clean it
			// never carries modifier symbols.
			if (Instance.Expression.Length > 0) buffer.Append(string.Format(" ^{0}", Instance));

			// CallType.None, and any value not listed, adds no suffix.
			if (CallType == CallType.Program)
				buffer.Append(" *p");
			else if (CallType == CallType.FunctionBlock)
				buffer.Append(" *fb");
			else if (CallType == CallType.Function)
				buffer.Append(" *fn");
			else if (CallType == CallType.Action)
				buffer.Append(" *a");
			else if (CallType == CallType.Method)
				buffer.Append(" *m");

			// Because of the constructor rule Eno implies En, so the lone " ENO" branch is not
			// reached with the shown constructors.
			if (En && Eno) { buffer.Append(" ENENO"); }
			else if (En) { buffer.Append(" EN"); }
			else if (Eno) { buffer.Append(" ENO"); }

			foreach (var i in Inputs)
			{
				buffer.Append(string.Format(" {0}", i));
			}

			foreach (var o in Outputs)
			{
				buffer.Append(string.Format(" {0}", o));
			}

			buffer.Append("]");
			return buffer.ToString();
		}
	}
}
