// Stand-in for the IDE framework: the text control of the IDE's code editors and its selections. The stand-in
// holds the selections a caller sets.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>A selected range of text, from Start to End (exclusive).</summary>
	public struct Selection
	{
		public Selection(int start, int end)
		{
			Start = start;
			End = end;
		}

		public int Start { get; }

		public int End { get; }
	}

	public class SynEdControl : Control
	{
		public Selection[] Selection { get; set; } = new Selection[0];
	}
}
