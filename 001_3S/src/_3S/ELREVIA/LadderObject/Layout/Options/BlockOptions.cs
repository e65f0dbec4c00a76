using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;

namespace _3S.ELREVIA.LadderObject.Layout.Options
{
	/// <summary>Object containing options for the block layout.</summary>
	[ReleasedClass]
	public sealed class BlockOptions
	{
		/// <summary>Show the block icon or not.</summary>
		public bool ShowIcon { get; set; }
	}
}
