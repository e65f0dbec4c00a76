// Stand-in for the IDE framework: a project object, its meta object, the id generator the IDE gives it,
// and the POU object that holds an embedded implementation. The classes keep what is set into them.
namespace PELTELOR.ElreVia.Core.Objects
{
	public interface IObject
	{
		IMetaObject MetaObject { get; }

		IUniqueIdGenerator UniqueIdGenerator { get; }
	}

	public interface IMetaObject
	{
		string Name { get; }

		IObject Object { get; }
	}

	public interface IUniqueIdGenerator
	{
	}

	/// <summary>A POU: a project object whose implementation is embedded in it.</summary>
	public interface IPOUObject : IObject
	{
		IEmbeddedObject Implementation { get; }
	}

	public sealed class POUObject : IPOUObject, IMetaObject, IUniqueIdGenerator
	{
		public POUObject(string name, IEmbeddedObject implementation)
		{
			Name = name;
			Implementation = implementation;
		}

		public string Name { get; }

		public IEmbeddedObject Implementation { get; }

		public IMetaObject MetaObject => this;

		public IObject Object => this;

		public IUniqueIdGenerator UniqueIdGenerator => this;
	}
}
