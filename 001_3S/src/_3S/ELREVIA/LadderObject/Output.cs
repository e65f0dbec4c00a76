using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>An output of a block. Has a pin and the actual out variable.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Output
	{
		/// <summary>Constructor.</summary>
		/// <param name="pin">The block pin the output connects to. null means <see cref="Pin.Empty"/>.</param>
		/// <param name="outVariable">The out variable; null is allowed.</param>
		public Output(Pin pin, OutVariable outVariable)
		{
			Pin = pin ?? Pin.Empty;
			// OutVariable is stored as given and may stay null; code that reads it must allow for
			// that.
			OutVariable = outVariable;
		}

		/// <summary>Block pin.</summary>
		public Pin Pin { get; }

		/// <summary>Out variable.</summary>
		public OutVariable OutVariable { get; }

		/// <summary>Formats this instance using normal LD syntax.</summary>
		/// <returns>The formatted string.</returns>
		public override string ToString()
		{
			// A null OutVariable formats as an empty string, for example "Out:Q:".
			return string.Format("Out:{0}:{1}", Pin, OutVariable);
		}
	}
}
