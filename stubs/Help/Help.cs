// Stand-in for the IDE framework: its help namespace, which the editor imports without using a type of it.
namespace PELTELOR.ElreVia.Help
{
	internal static class NamespaceAnchor
	{
	}
}
