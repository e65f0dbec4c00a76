using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Immutable modifier (combination of negation || edge || storage).</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Modifier
	{
		/// <summary>Constructor.</summary>
		/// <param name="negation">Whether to negate the operand at runtime (logical NOT).</param>
		/// <param name="edge">Detected edge (positive or negative) or None.</param>
		/// <param name="storage">Either Set or Reset or None.</param>
		public Modifier(bool negation, Edge edge, Storage storage)
		{
			// All three parts are stored as given; any combination of negation, edge and storage
			// is accepted.
			Negation = negation;
			Edge = edge;
			Storage = storage;
		}

		/// <summary>Operand is logically negated (at runtime).</summary>
		public bool Negation { get; }

		/// <summary>Edge detection.</summary>
		public Edge Edge { get; }

		/// <summary>Memory back up; <c>None</c> means no storage; <c>Set</c> means the memory is set; <c>Reset</c> means the memory is reset at runtime.</summary>
		public Storage Storage { get; }

		/// <summary>Formats this instance using normal LD syntax.</summary>
		/// <returns>The formatted string.</returns>
		public override string ToString()
		{
			// Symbols always come in the order negation, edge, storage; for example negated,
			// rising and Set gives "!>+".
			var s = Negation ? "!" : string.Empty;
			s += Edge == Edge.Rising ? ">" : Edge == Edge.Falling ? "<" : string.Empty;
			s += Storage == Storage.Set ? "+" : Storage == Storage.Reset ? "-" : string.Empty;
			return s;
		}

		/// <summary>Instance representing no modifier.</summary>
		public static readonly Modifier None = new Modifier(false, Edge.None, Storage.None);

		/// <summary>Instance representing just a negation.</summary>
		public static readonly Modifier Negated = new Modifier(true, Edge.None, Storage.None);
	}
}
