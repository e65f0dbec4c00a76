using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Diff
{
	/// <summary>Interface for the Diff and Merge services.</summary>
	[ReleasedInterface]
	public interface IMods
	{
		/// <summary>Return a Mod for a model item.</summary>
		/// <param name="obj">Any model item.</param>
		/// <returns>The Mod of the item (NotEqual if no Mod available).</returns>
		Mod GetMod(object obj);
	}

	/// <summary>Enum for kinds of modification during diff/merge.</summary>
	public enum Mod
	{
		/// <summary>No modification.</summary>
		[ReleasedEnumMember]
		None,

		/// <summary>Not equal (unknown modification).</summary>
		[ReleasedEnumMember]
		NotEqual,

		/// <summary>Object was added.</summary>
		[ReleasedEnumMember]
		Added,

		/// <summary>Object was deleted.</summary>
		[ReleasedEnumMember]
		Deleted,

		/// <summary>Object was changed.</summary>
		[ReleasedEnumMember]
		Changed,

		/// <summary>Object was added and accepted.</summary>
		[ReleasedEnumMember]
		AddedAccepted,

		/// <summary>Object was deleted and accepted.</summary>
		[ReleasedEnumMember]
		DeletedAccepted,

		/// <summary>Object was changed and accepted.</summary>
		[ReleasedEnumMember]
		ChangedAccepted,

		/// <summary>Object was deleted after this item.</summary>
		[ReleasedEnumMember]
		DeletedAfter,

		/// <summary>Object was deleted before this item.</summary>
		[ReleasedEnumMember]
		DeletedBefore,

		/// <summary>Item is not changed, but element/block under it.</summary>
		[ReleasedEnumMember]
		ChangedContents,

		/// <summary>Object was switched on.</summary>
		[ReleasedEnumMember]
		SwitchOn,

		/// <summary>Object was switched off.</summary>
		[ReleasedEnumMember]
		SwitchOff,

		/// <summary>Object holds a breakpoint.</summary>
		[ReleasedEnumMember]
		BreakPoint,
	}
}
