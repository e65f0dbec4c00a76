using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>If power pushes through an out variable, the operand is written.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class OutVariable : ILadderElement
	{
		/// <summary>Constructor.</summary>
		/// <param name="operand">The operand. <c>null</c> is interpretes as <see cref="Operand.Void"/>.</param>
		public OutVariable(Operand operand) { Operand = operand ?? Operand.Void; }

		/// <summary>The operand.</summary>
		public Operand Operand { get; }

		/// <summary>Formats this instance using normal LD syntax.</summary>
		public override string ToString() { return string.Format("!{0}", Operand); }
	}
}
