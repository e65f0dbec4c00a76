using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>A parallel open contains a list of parallel branches.</summary>
	[DebuggerDisplay("{ToString(),nq}")]
	[ReleasedClass]
	public sealed class ParallelOpen : ILadderElement
	{
		/// <summary>Constructor.</summary>
		/// <param name="branches">Sparse array of sequences.</param>
		public ParallelOpen(params Sequence[] branches)
		{
			// Null branches are removed, so the stored indices can differ from the indices in the
			// array passed in.
			Branches = ArraySanitizer.SanitizeArray(branches);
		}

		/// <summary>The array of sequences making up the branches.</summary>
		public Sequence[] Branches { get; }

		/// <summary>Formats this instance using normal LD syntax.</summary>
		/// <returns>The formatted sequence.</returns>
		public override string ToString()
		{
			var strings = new string[Branches.Length];
			for (var i = 0; i < Branches.Length; i++)
			{
				strings[i] = Branches[i].ToString();
			}
			// Branches are joined by commas in single braces, for example "{-|a|,-|b|}", unlike
			// the double braces of ParallelClosed.
			return "{" + string.Join(",", strings) + "}";
		}
	}
}
