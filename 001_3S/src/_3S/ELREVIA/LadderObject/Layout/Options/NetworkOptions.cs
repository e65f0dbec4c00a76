using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Options
{
	/// <summary>Object containing options for the network layout.</summary>
	[ReleasedClass]
	public sealed class NetworkOptions
	{
		/// <summary>Show the network title or not.</summary>
		public bool ShowNetworkTitle { get; set; }

		/// <summary>Show the network comment or not.</summary>
		public bool ShowNetworkComment { get; set; }

		/// <summary>Show network separators or not.</summary>
		public bool ShowNetworkSeparators { get; set; }
	}
}
