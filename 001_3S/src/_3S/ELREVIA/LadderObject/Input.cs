using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>An input of a block. Has a pin and the actual sequence.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Input
	{
		/// <summary>Constructor.</summary>
		/// <param name="pin">The block pin the input connects to. null means <see cref="Pin.Empty"/>.</param>
		/// <param name="sequence">The input sequence. null means <see cref="Sequence.Void"/>.</param>
		public Input(Pin pin, Sequence sequence)
		{
			// Both defaults are substituted, so Pin and Sequence are never null.
			Pin = pin ?? Pin.Empty;
			Sequence = sequence ?? Sequence.Void;
		}

		/// <summary>Block pin.</summary>
		public Pin Pin { get; }

		/// <summary>Actual sequence/expression to be evaluated.</summary>
		public Sequence Sequence { get; }

		/// <summary>Formats this instance using normal LD syntax.</summary>
		/// <returns>The formatted string.</returns>
		public override string ToString()
		{
			return string.Format("In:{0}:{1}", Pin, Sequence);
		}
	}
}
