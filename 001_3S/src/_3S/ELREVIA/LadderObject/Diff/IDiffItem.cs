using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Diff
{
	/// <summary>Diff item interface.</summary>
	[ReleasedInterface]
	public interface IDiffItem : IEquatable<IDiffItem>
	{
		/// <summary>Index of the differing item in the left/original data model.</summary>
		int LeftIndex { get; }

		/// <summary>Index of the differing item in the right/new data model.</summary>
		int RightIndex { get; }

		/// <summary>Number of different items in left data model (deletion(s) minus insertion(s)).</summary>
		int Deleted { get; }

		/// <summary>Number of different items in right data model (insertion(s) minus deletion(s)).</summary>
		int Inserted { get; }
	}
}
