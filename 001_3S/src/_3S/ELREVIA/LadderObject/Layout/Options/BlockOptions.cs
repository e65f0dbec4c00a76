using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Options
{
	/// <summary>Object containing options for the block layout.</summary>
	[ReleasedClass]
	public sealed class BlockOptions
	{
		/// <summary>Show the block icon or not.</summary>
		public bool ShowIcon { get; set; }
	}
}
