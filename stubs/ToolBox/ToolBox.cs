// Stand-in for the IDE framework: the tool box, whose items a view offers under its categories.
namespace PELTELOR.ElreVia.ToolBox
{
	public interface IToolBoxCategory
	{
		string Text { get; }

		string Description { get; }
	}

	/// <summary>An item that the tool box shows under its category; dragging it drags its data object.</summary>
	public interface IToolBoxItem
	{
		IToolBoxCategory Category { get; }

		string Text { get; }

		System.Windows.Forms.IDataObject CreateDataObject();
	}

	public interface IHasToolBoxItems
	{
		IToolBoxItem[] ToolBoxItems { get; }
	}
}
