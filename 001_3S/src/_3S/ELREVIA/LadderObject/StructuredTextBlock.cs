using System.Diagnostics;
using System.Text;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>A structured text block contains a block of ST code.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class StructuredTextBlock : ILadderElement
	{
		/// <summary>Constructor.</summary>
		/// <param name="code">Structured text code. Expected to be a syntactically correct function call: All arguments placed with their correct formal parameter names. null means empty string.</param>
		/// <param name="input">EN pin with optional modifiers and sequence that will be used to evaluate the EN input parameter. The sequence must not contain any reference to the ST block. null means <c>new Input(new Pin("EN", Modifier.None), Sequence.Void)</c>.</param>
		/// <param name="output">ENO pin with optional modifiers and an optional out variable to be written for the ENO output parameter. null means <c>new Output(new Pin("ENO", Modifier.None), null)</c>.</param>
		public StructuredTextBlock(string code, Input input, Output output)
		{
			// Code is kept exactly as given, without trimming, unlike other text fields in this
			// model.
			Code = code ?? string.Empty;
			// The input pin is always renamed to exactly "EN"; any modifier and sequence given are
			// kept.
			if (input == null) input = new Input(new Pin("EN", Modifier.None), Sequence.Void);
			else if (input.Pin.Name != "EN") input = new Input(new Pin("EN", input.Pin.Modifier), input.Sequence);
			// The output pin is always renamed to exactly "ENO"; the out variable, which may be
			// null, is kept.
			if (output == null) output = new Output(new Pin("ENO", Modifier.None), null);
			else if (output.Pin.Name != "ENO") output = new Output(new Pin("ENO", output.Pin.Modifier), output.OutVariable);
			Input = input;
			Output = output;
		}

		/// <summary>ST program code that will be called.</summary>
		public string Code { get; }

		/// <summary>EN pin with optional modifiers and sequence that will be used to evaluate the EN input parameter.</summary>
		public Input Input { get; }

		/// <summary>ENO pin with optional modifiers and an optional out variable to be written for the ENO output parameter.</summary>
		public Output Output { get; }

		/// <summary>Formats this instance as human-readable representation.</summary>
		/// <returns>The formatted string.</returns>
		public override string ToString()
		{
			// Line breaks, tabs and quotes are escaped with "$" so the code fits on one line
			// inside the quoted text form.
			var code = Code.Replace("\r", "$r").Replace("\n", "$n").Replace("\t", "$t").Replace("'", "$'");
			var buffer = new StringBuilder();
			buffer.Append(string.Format("[['{0}' {1} {2}]]", code, Input, Output));
			return buffer.ToString();
		}
	}
}
