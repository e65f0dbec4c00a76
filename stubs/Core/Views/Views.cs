// Stand-in for the IDE framework: the views and editors that the IDE's frame shows, and the frame itself. The
// frame keeps the views a caller registered; it draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Views
{
	/// <summary>Where the frame may dock a view.</summary>
	[Flags]
	public enum DockingPosition
	{
		Top = 1,
		Bottom = 2,
		Left = 4,
		Right = 8,
		Floating = 16,
		Dockable = 32,
	}

	/// <summary>A range of an object's text: a position and a length.</summary>
	public struct SourceRange
	{
		public SourceRange(long position, int length)
		{
			Position = position;
			Length = length;
		}

		public long Position { get; }

		public int Length { get; }
	}

	public interface IView
	{
		Control Control { get; }

		Control[] Panes { get; }

		string Caption { get; }

		string Description { get; }

		Icon SmallIcon { get; }

		Icon LargeIcon { get; }

		DockingPosition DefaultDockingPosition { get; }

		DockingPosition PossibleDockingPositions { get; }
	}

	public interface IEditorView : IView
	{
		IEditor Editor { get; }
	}

	public interface ISupportThemes
	{
		bool EnableThemes { get; set; }
	}

	public interface INotifyOnVisibilityChanged
	{
		void OnVisibilityChanged(bool bVisible);

		void EnableVisibilityChangeNotification();
	}

	/// <summary>The editor of one object of a project.</summary>
	public interface IEditor
	{
		int ProjectHandle { get; }

		Guid ObjectGuid { get; }

		bool CanExecuteStandardCommand(Guid commandGuid);

		void ExecuteStandardCommand(Guid commandGuid);

		int ComparePositions(long nPosition1, long nPosition2);

		IMetaObject GetObjectToRead();

		IMetaObject GetObjectToModify();

		void GetSelection(out long nPosition, out int nLength);

		void Select(long nPosition, int nLength);

		void Mark(long nPosition, int nLength, object tag);

		void UnmarkAll(object tag);

		void Reload();

		void Save(bool bCommit);

		void SetObject(int nProjectHandle, Guid objectGuid);
	}

	public interface ISupportsMultiSelection
	{
		IEnumerable<SourceRange> GetSelection();

		void Select(IEnumerable<SourceRange> selection);
	}

	public interface IEditorBasedFindReplace
	{
		bool UndoableReplace(long nPosition, int nLength, string stReplacement);
	}

	public interface IFrame
	{
		IView ActiveView { get; }

		IEditorView EditorViewInFront { get; }

		void DisplayContextMenu(Guid contextMenuGuid, Guid[] includedCommands, Guid[] excludedCommands, Control control, Point position);

		IEditorView[] GetEditorViews(int projectHandle, Guid objectGuid);

		IEditorView OpenEditorView(IMetaObjectStub metaObjectStub);

		void CloseView(IView view);
	}

	/// <summary>
	/// The frame: the views a caller registered, of which the open ones are handed out. A closed view stays
	/// registered, so OpenEditorView opens it again for its object; a view is told when it is shown or hidden.
	/// It shows no context menu.
	/// </summary>
	public sealed class Frame : IFrame
	{
		private readonly List<IView> _registered = new List<IView>();
		private readonly List<IView> _open = new List<IView>();

		public IView ActiveView { get; set; }

		public IEditorView EditorViewInFront { get; set; }

		/// <summary>Registers a view as open.</summary>
		public void RegisterView(IView view)
		{
			if (!_registered.Contains(view))
				_registered.Add(view);
			if (!_open.Contains(view))
				_open.Add(view);
		}

		public void DisplayContextMenu(Guid contextMenuGuid, Guid[] includedCommands, Guid[] excludedCommands, Control control, Point position)
		{
		}

		public IEditorView[] GetEditorViews(int projectHandle, Guid objectGuid)
		{
			return _open.OfType<IEditorView>().Where(v => Shows(v, projectHandle, objectGuid)).ToArray();
		}

		public IEditorView OpenEditorView(IMetaObjectStub metaObjectStub)
		{
			var view = metaObjectStub == null ? null
				: _registered.OfType<IEditorView>().FirstOrDefault(v => Shows(v, metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid));
			if (view == null)
				return null;
			if (!_open.Contains(view))
				_open.Add(view);
			ActiveView = EditorViewInFront = view;
			(view as INotifyOnVisibilityChanged)?.OnVisibilityChanged(true);
			return view;
		}

		public void CloseView(IView view)
		{
			_open.Remove(view);
			(view as INotifyOnVisibilityChanged)?.OnVisibilityChanged(false);
			if (ActiveView == view)
				ActiveView = null;
			if (EditorViewInFront == view)
				EditorViewInFront = null;
		}

		private static bool Shows(IEditorView view, int projectHandle, Guid objectGuid)
		{
			return view.Editor != null && view.Editor.ProjectHandle == projectHandle && view.Editor.ObjectGuid == objectGuid;
		}
	}
}
