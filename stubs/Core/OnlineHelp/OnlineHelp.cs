// Stand-in for the IDE framework: the online help topic that a view or a command names.
using System;

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
	public interface IHasAssociatedOnlineHelpTopic
	{
		string GetOnlineHelpKeyword();

		string GetOnlineHelpUrl();
	}

	/// <summary>The help topic of a class, e.g. "file.chm::/topic.htm".</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AssociatedOnlineHelpTopicAttribute : Attribute
	{
		public AssociatedOnlineHelpTopicAttribute(string topic) { Topic = topic; }

		public string Topic { get; }
	}
}
