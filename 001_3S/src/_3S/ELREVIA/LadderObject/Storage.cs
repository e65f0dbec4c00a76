using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Memory backup for an operand.</summary>
	public enum Storage
	{
		/// <summary>No memory back up; </summary>
		[ReleasedEnumMember]
		None,

		/// <summary>Memory backup; the bit is set.</summary>
		[ReleasedEnumMember]
		Set,

		/// <summary>Memory backup; the bit is reset.</summary>
		[ReleasedEnumMember]
		Reset,
	}
}
