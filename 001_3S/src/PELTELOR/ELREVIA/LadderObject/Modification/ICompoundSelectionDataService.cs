using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Modification
{
	/// <summary>
	/// Enumeration of the edit types.
	/// </summary>
	public enum KindOfEdit
	{
		/// <summary>
		/// Initialization value.
		/// </summary>
		[ReleasedEnumMember]
		Undefined,
		
		/// <summary>
		/// Copy&Paste action.
		/// </summary>
		[ReleasedEnumMember]
		PasteExisting,
		
		/// <summary>
		/// Drag&Drop action.
		/// </summary>
		[ReleasedEnumMember]
		DnDExisting,
		
		/// <summary>
		/// Drag&Drop from ToolBox action.
		/// </summary>
		[ReleasedEnumMember]
		DnDfromToolBox,

		/// <summary>
		/// Toolbox item's insertion command was executed
		/// </summary>
		[ReleasedEnumMember]
		Command,

		/// <summary>Paste at the end.</summary>
		[ReleasedEnumMember]
		PasteLast,

		/// <summary>A selection without gaps.</summary>
		[ReleasedEnumMember]
		NoGaps,
	}

	/// <summary>
	/// Interface for nested compound selection data service 
	/// </summary>
	[ReleasedInterface]
	public interface ICompoundSelectionDataService
	{
		/// <summary>
		/// Creates the ordered compound elements (nested operator xor and or elements which represent pastable code).
		/// </summary>
		/// <param name="newElements">copied root Elements </param>
		/// <param name="identModel">identification model of selected Elements</param>
		/// <param name="primaryNetworkId">random-generated new identifier for 'paste'-ed networks</param>
		/// <returns></returns>
		ILadderElement[] CreateOrderedCompoundElements(ILadderElement[] newElements, IIdentificationModel identModel, string primaryNetworkId);
	}
}
