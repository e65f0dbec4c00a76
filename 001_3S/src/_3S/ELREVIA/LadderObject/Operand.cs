using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Immutable operand (expression and modifier).</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Operand
	{
		/// <summary>Constructor.</summary>
		/// <param name="expression">The IEC expression to use (e.g. a variable name). null is interpreted as the empty string.</param>
		/// <param name="comment">The editorial comment to be displayed in IEC language representation. null is interpreted as the empty string.</param>
		/// <param name="modifier">The modifier.</param>
		public Operand(string expression, string comment, Modifier modifier)
		{
			// Only the expression is trimmed; the comment keeps its whitespace.
			Expression = expression?.Trim() ?? string.Empty;
			Comment = comment ?? string.Empty;
			// A null modifier becomes Modifier.None, so Modifier is never null.
			Modifier = modifier ?? Modifier.None;
		}

		/// <summary>Expression of this operand; e.g. a variable name: <c>motor</c>.</summary>
		public string Expression { get; }

		/// <summary>Editorial comment to be displayed in IEC language representation; <c> (* Start motor *) </c>.</summary>
		public string Comment { get; }

		/// <summary>Operand modifier: negation, edge or storage.</summary>
		public Modifier Modifier { get; }

		/// <summary>Returns a new instance with empty expression, empty comment and no modifier.</summary>
		public static Operand Void { get { return new Operand(string.Empty, string.Empty, Modifier.None); } }

		/// <summary>Returns an instance like <see cref="Void"/>, but always creates a new instance, no singleton.</summary>
		/// <returns>The new instance.</returns>
		public static Operand Empty() { return Void; }

		/// <summary>Creates a copy of an operand instance, but with no modifier.</summary>
		/// <param name="operand">The operand to clean.</param>
		/// <returns>A copy of the instance, but with <see cref="Modifier.None"/>.</returns>
		public static Operand Clean(Operand operand)
		{
			// A null operand yields a fresh empty operand rather than null.
			if (operand == null) return Void;
			// Expression and comment are copied and the modifier is dropped, so negation, edge and
			// storage never survive cleaning.
			return new Operand(operand.Expression, operand.Comment, Modifier.None);
		}

		/// <summary>Formats this instance using normal LD syntax.</summary>
		/// <returns>The formatted string.</returns>
		public override string ToString()
		{
			// The modifier symbols come before the expression; for example a negated operand
			// "motor" prints as "!motor".
			return string.Format("{0}{1}", Modifier, Expression);
		}
	}
}
