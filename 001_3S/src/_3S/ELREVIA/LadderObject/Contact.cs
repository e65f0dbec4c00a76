using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>A contact contains an operand. Detects TRUE states.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Contact : ILadderElement
	{
		/// <summary>Constructor.</summary>
		/// <param name="operand">The operand. <c>null</c> is interpretes as <see cref="Operand.Void"/>.</param>
		public Contact(Operand operand) { Operand = operand ?? Operand.Void; }

		/// <summary>The operand.</summary>
		public Operand Operand { get; }

		/// <summary>Formats this instance using normal LD syntax.</summary>
		public override string ToString() { return string.Format("|{0}|", Operand); }
	}
}
