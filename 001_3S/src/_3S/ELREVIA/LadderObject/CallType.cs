using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Calltype for a block.</summary>
	public enum CallType
	{
		/// <summary>None; block is not a call for a user defined block.</summary>
		[ReleasedEnumMember]
		None,

		/// <summary>The block is a program call.</summary>
		[ReleasedEnumMember]
		Program,

		/// <summary>The block is a function block instance.</summary>
		[ReleasedEnumMember]
		FunctionBlock,

		/// <summary>The block is a function call.</summary>
		[ReleasedEnumMember]
		Function,

		/// <summary>The block is an action call.</summary>
		[ReleasedEnumMember]
		Action,

		/// <summary>The block is a method call.</summary>
		[ReleasedEnumMember]
		Method,

		/// <summary>The block is a function block instance whose type is checked.</summary>
		[ReleasedEnumMember]
		FunctionBlockWithType,

		/// <summary>The block is a function block instance whose type is not given.</summary>
		[ReleasedEnumMember]
		FunctionBlockWithoutType,

		/// <summary>The block is a method call whose type is checked.</summary>
		[ReleasedEnumMember]
		MethodWithType,
	}
}
