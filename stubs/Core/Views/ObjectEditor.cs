// Stand-in for the IDE framework: the IDE's editor of one object, which embeds the view of the object's
// implementation. It hands out the object for reading and for modifying; it has no text of its own, so
// commands, selection and marks do nothing.
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Views
{
	public sealed class ObjectEditor : IEditor
	{
		private readonly IMetaObject _metaObject;

		public ObjectEditor(int projectHandle, Guid objectGuid, IMetaObject metaObject)
		{
			ProjectHandle = projectHandle;
			ObjectGuid = objectGuid;
			_metaObject = metaObject;
		}

		public int ProjectHandle { get; private set; }

		public Guid ObjectGuid { get; private set; }

		public IMetaObject GetObjectToRead() => _metaObject;

		public IMetaObject GetObjectToModify() => _metaObject;

		public bool CanExecuteStandardCommand(Guid commandGuid) => false;

		public void ExecuteStandardCommand(Guid commandGuid)
		{
		}

		public int ComparePositions(long nPosition1, long nPosition2) => nPosition1.CompareTo(nPosition2);

		public void GetSelection(out long nPosition, out int nLength)
		{
			nPosition = -1;
			nLength = 0;
		}

		public void Select(long nPosition, int nLength)
		{
		}

		public void Mark(long nPosition, int nLength, object tag)
		{
		}

		public void UnmarkAll(object tag)
		{
		}

		public void Reload()
		{
		}

		public void Save(bool bCommit)
		{
		}

		public void SetObject(int nProjectHandle, Guid objectGuid)
		{
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
		}
	}
}
