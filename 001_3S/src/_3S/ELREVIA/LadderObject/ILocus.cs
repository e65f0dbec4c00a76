using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>The context (project and object) in which a ladder object is evaluated.</summary>
	[ReleasedInterface]
	public interface ILocus
	{
		/// <summary>The handle of the project.</summary>
		int ProjectHandle { get; }

		/// <summary>The guid of the object within the project.</summary>
		Guid ObjectGuid { get; }
	}
}
