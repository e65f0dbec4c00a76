// Stand-in for the IDE framework: an object that the IDE stores inside one of its project objects.
namespace PELTELOR.ElreVia.Core.Objects
{
	public interface IEmbeddedObject { }
}
