using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderObject.Layout
{
	/// <summary>Container class for navigation parameters.</summary>
	[ReleasedClass]
	public sealed class NavigationParams
	{
		/// <summary>Path the LadderEditor considers as current.</summary>
		public ILadderPath CurrentPath { get; set; }

		/// <summary>Direction to navigate.</summary>
		public NavigationDirection NavDirection { get; set; }

		/// <summary>The editor id of the posting LadderEditor.</summary>
		public string EditorId { get; set; }

		/// <summary>Whether or not to switch to the parent object.</summary>
		public bool SwitchToParent { get; set; }
	}
}
