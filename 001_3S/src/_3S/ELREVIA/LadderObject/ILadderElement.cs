using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Marker for the elements that a sequence holds.</summary>
	[ReleasedInterface]
	public interface ILadderElement
	{
	}
}
