// Stand-in for the IDE framework: its core utilities namespace, which the editor imports without using a type of it.
namespace PELTELOR.ElreVia.Core.Utilities
{
	internal static class NamespaceAnchor
	{
	}
}
