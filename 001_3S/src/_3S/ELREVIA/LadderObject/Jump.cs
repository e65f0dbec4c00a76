using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>If power pushes through the jump, execution jumps to the network with the target label.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Jump : ILadderElement
	{
		/// <summary>Constructor.</summary>
		/// <param name="target">Name of the target network. <c>null</c> is interpreted as empty string.</param>
		/// <param name="negation"><c>true</c> means "jump if unset"; <c>false</c> means "jump if set".</param>
		public Jump(string target, bool negation)
		{
			// Target is trimmed to match labels, which Network trims too.
			Target = target?.Trim() ?? string.Empty;
			// Negation is not shown by ToString, so two jumps that differ only in negation print
			// the same.
			Negation = negation;
		}

		/// <summary>The label of the network to continue execution with.</summary>
		public string Target { get; }

		/// <summary>Jump direction (negated jumps if this instance is a cold coil).</summary>
		public bool Negation { get; }

		/// <summary>Formats this instance using normal LD syntax.</summary>
		public override string ToString() { return ">" + Target; }
	}
}
