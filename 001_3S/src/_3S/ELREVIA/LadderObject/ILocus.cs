using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>The context (project and object) in which a ladder object is evaluated.</summary>
	[ReleasedInterface]
	public interface ILocus
	{
	}
}
