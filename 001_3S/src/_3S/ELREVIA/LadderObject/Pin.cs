using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Pin of a block. Has a name and an optional modifier. Might be output or input, depending on contexts.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Pin
	{
		/// <summary>Constructor.</summary>
		/// <param name="name">Name of pin.</param>
		/// <param name="modifier">The modifier to use.</param>
		public Pin(string name, Modifier modifier)
		{
			// The name is trimmed, so comparisons such as the EN and ENO checks in Block see no
			// surrounding spaces.
			Name = name?.Trim() ?? string.Empty;
			Modifier = modifier ?? Modifier.None;
		}

		/// <summary>Name of the pin. For functions starts with _1.</summary>
		public string Name { get; }

		/// <summary>The modifier.</summary>
		public Modifier Modifier { get; }

		/// <summary>Empty singleton.</summary>
		public static readonly Pin Empty = new Pin(string.Empty, Modifier.None);

		/// <summary>Formats this instance using normal LD syntax.</summary>
		/// <returns>The formatted string.</returns>
		public override string ToString()
		{
			// Output has the same shape as Operand's: modifier symbols first, then the name.
			return string.Format("{0}{1}", Modifier, Name);
		}
	}
}
