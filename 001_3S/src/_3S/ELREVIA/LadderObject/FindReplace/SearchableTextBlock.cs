using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.FindReplace
{
	/// <summary>A text of a data model that find and replace searches.</summary>
	[ReleasedClass]
	public sealed class SearchableTextBlock
	{
		/// <summary>The text.</summary>
		public string Text { get; set; }

		/// <summary>The large ladder positions of the text.</summary>
		public long[] PositionIds { get; set; }

		/// <summary>The offsets that belong to the positions.</summary>
		public int[] PositionOffsets { get; set; }
	}
}
