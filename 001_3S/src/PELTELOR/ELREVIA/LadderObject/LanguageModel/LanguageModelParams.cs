using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
	/// <summary>
	/// parameter used by building LanguageModel and Textmodificataions e.g. for time measurement or selection style
	/// </summary>
	[System.Flags]
	public enum LanguageModelParams
	{
		/// <summary>
		/// The flags are powers of two so they can be combined. For example, ReportErrors | Surface
		/// is 3, which leaves 4 as the next free flag.
		/// </summary>
		[ReleasedEnumMember]
		None = 0,
		[ReleasedEnumMember]
		ReportErrors = 1,
		[ReleasedEnumMember]
		Surface = 2,

		/// <summary>Function block calls are not generated.</summary>
		[ReleasedEnumMember]
		SuppressFunctionBlockInvocation = 4,

		/// <summary>Expressions are only quick-parsed.</summary>
		[ReleasedEnumMember]
		QuickModel = 8,

		/// <summary>Variables that a virtual path resolves get their initialization expression.</summary>
		[ReleasedEnumMember]
		VirtualPathResolutionGenerateInitializationExpression = 16,
	}

	/// <summary>
	/// type of owning ElreVia object used by building LanguageModel and Textmodificataions 
	/// </summary>
	public enum OwnerObjectType
	{
		/// <summary>
		/// These are plain values, not flags. Default is 0, so an unset field reads as Default.
		/// </summary>
		[ReleasedEnumMember]
		Default = 0,
		[ReleasedEnumMember]
		POUFunction = 1,
		[ReleasedEnumMember]
		POUMethod = 2,
		[ReleasedEnumMember]
		Action = 3,
		[ReleasedEnumMember]
		Transition = 4,
        [ReleasedEnumMember]
        PropertyAccessor = 5,

		/// <summary>A function block called from structured text.</summary>
		[ReleasedEnumMember]
		FunctionBlockForSt = 6,
    }
}
