using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
	/// <summary>
	/// Interface for a text element with lazy initialization.
	/// </summary>
	[ReleasedInterface]
	public interface IDynamicTextElement : ILayoutElementBase
	{
		/// <summary>
		/// Gets the text.
		/// </summary>
		/// <param name="dataModel">The data model, required to get the actual content.</param>
		/// <returns>The text.</returns>
		string GetContent(LadderDataModel dataModel);
	}
}
