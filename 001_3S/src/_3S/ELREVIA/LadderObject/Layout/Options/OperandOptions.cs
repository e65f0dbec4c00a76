/*
 * Mutable operand display settings, one instance of which each LayoutOptions creates for its
 * read-only Operands property; the three show flags start false.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Options
{
	/// <summary>Object containing options for the operand layout.</summary>
	[ReleasedClass]
	public sealed class OperandOptions
	{
		public bool ShowComments { get; set; }

		public bool ShowSymbolComments { get; set; }

		public bool ShowAddresses { get; set; }

		/// <summary>
		/// Starts at 20, and MaxLineCount starts at 3; neither setter checks its value, so zero or
		/// negative numbers are stored as given.
		/// </summary>
		public int MaxAvgCharsPerLine { get; set; } = 20;

		public int MaxLineCount { get; set; } = 3;
	}
}
