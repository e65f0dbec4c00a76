// Stand-in for the IDE framework: the object manager, which names the objects of the open projects. It knows the
// objects a caller registered.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>The light handle of a project object.</summary>
	public interface IMetaObjectStub
	{
		int ProjectHandle { get; }

		Guid ObjectGuid { get; }
	}

	public interface IObjectManager
	{
		IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);

		string GetFullName(int nProjectHandle, Guid objectGuid);
	}

	/// <summary>The object manager: the objects a caller registered, each under its project handle and guid.</summary>
	public sealed class ObjectManager : IObjectManager
	{
		public sealed class MetaObjectStub : IMetaObjectStub
		{
			public MetaObjectStub(int projectHandle, Guid objectGuid, string fullName)
			{
				ProjectHandle = projectHandle;
				ObjectGuid = objectGuid;
				FullName = fullName;
			}

			public int ProjectHandle { get; }

			public Guid ObjectGuid { get; }

			public string FullName { get; }
		}

		private readonly Dictionary<Tuple<int, Guid>, MetaObjectStub> _objects = new Dictionary<Tuple<int, Guid>, MetaObjectStub>();

		public IMetaObjectStub Register(int projectHandle, Guid objectGuid, string fullName)
		{
			return _objects[Tuple.Create(projectHandle, objectGuid)] = new MetaObjectStub(projectHandle, objectGuid, fullName);
		}

		/// <summary>Throws ArgumentException for an object that was not registered.</summary>
		public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid)
		{
			return Find(nProjectHandle, objectGuid);
		}

		/// <summary>Throws ArgumentException for an object that was not registered.</summary>
		public string GetFullName(int nProjectHandle, Guid objectGuid)
		{
			return Find(nProjectHandle, objectGuid).FullName;
		}

		private MetaObjectStub Find(int projectHandle, Guid objectGuid)
		{
			if (!_objects.TryGetValue(Tuple.Create(projectHandle, objectGuid), out var stub))
				throw new ArgumentException($"No object {objectGuid} in project {projectHandle}.");
			return stub;
		}
	}
}
