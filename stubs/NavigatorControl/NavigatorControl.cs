// Stand-in for the IDE framework: the navigator (the project tree) and its selected nodes.
using System;

namespace PELTELOR.ElreVia.NavigatorControl
{
	/// <summary>A node of the navigator: one object of a project.</summary>
	public interface ISVNode
	{
		int ProjectHandle { get; }

		Guid ObjectGuid { get; }
	}

	public interface INavigatorControl
	{
		ISVNode[] SelectedSVNodes { get; }
	}
}
