using System;
using System.Diagnostics;
using System.Text;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>A sequence is a list of ladder elements (which may include parallel paths).</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class Sequence
	{
		/// <summary>Constructor.</summary>
		/// <param name="elements">Array of ladder elements. null results in empty element array instance.</param>
		public Sequence(params ILadderElement[] elements)
		{
			// Null elements are dropped and a null array becomes empty, so Elements is never null.
			Elements = ArraySanitizer.SanitizeArray(elements);
		}

		/// <summary>Elements of this sequence.</summary>
		public ILadderElement[] Elements { get; }

		/// <summary>Returns a sequence instance with no element (not even an EN pin element).</summary>
		public static Sequence Void { get { return new Sequence(new ILadderElement[0]); } }

		/// <summary>Returns an instance like <see cref="Void"/>, but always creates a new instance, no singleton.</summary>
		/// <returns>The new instance.</returns>
		public static Sequence Empty() { return Void; }

		/// <summary>Returns a sequence instance containing just one element (not even an EN pin element).</summary>
		public static Sequence Single(ILadderElement element) { return new Sequence(new ILadderElement[] { element ?? throw new ArgumentNullException("element") }); }

		/// <summary>Formats this instance as human-readable representation.</summary>
		/// <returns>The formatted sequence.</returns>
		public override string ToString()
		{
			// An empty sequence prints as a single "-" so it stays visible inside branch and block
			// output.
			if (Elements.Length == 0) return "-";
			var buffer = new StringBuilder();
			foreach (var e in Elements)
			{
				// Each element gets a leading dash; for example two contacts a and b print as
				// "-|a|-|b|".
				buffer.Append(string.Format("-{0}", e));
			}
			return buffer.ToString();
		}
	}
}
