using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Edge detection for an operand.</summary>
	public enum Edge
	{
		/// <summary>No edge detection is performed. Writes through directly to the bit.</summary>
		[ReleasedEnumMember]
		None,

		/// <summary>Writes TRUE to the bit if the input is a positive edge (transition from FALSE to TRUE). Otherwise writes FALSE. In other words: a rising edge detection.</summary>
		[ReleasedEnumMember]
		Rising,

		/// <summary>Writes TRUE to the bit if the input is a negative edge (transition from TRUE to FALSE). Otherwise writes FALSE. In other words: a falling edge detection.</summary>
		[ReleasedEnumMember]
		Falling,
	}
}
