/*
 * Lists four navigation directions plus None, which as first member takes the default zero value.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout
{
	public enum NavigationDirection
	{
		[ReleasedEnumMember]
		None,
		[ReleasedEnumMember]
		Left,
		[ReleasedEnumMember]
		Right,
		[ReleasedEnumMember]
		Up,
		[ReleasedEnumMember]
		Down
	}
}
