// Stand-in for the IDE framework: the tool box, whose items a view offers under its categories.
namespace PELTELOR.ElreVia.ToolBox
{
	public interface IToolBoxCategory
	{
		string Text { get; }

		string Description { get; }
	}

	/// <summary>An item that the tool box shows.</summary>
	public interface IToolBoxItem
	{
	}

	public interface IHasToolBoxItems
	{
		IToolBoxItem[] ToolBoxItems { get; }
	}
}
