// Stand-in for the IDE framework: the bookmark manager and the views that place bookmarks. It keeps the bookmarks
// a caller sets, one per project, object and position, and tells when one is set or cleared.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Bookmarks
{
	public interface IBookmark
	{
		int ProjectHandle { get; }

		Guid ObjectGuid { get; }
	}

	public class BookmarkEventArgs : EventArgs
	{
		public BookmarkEventArgs(IBookmark bookmark) { Bookmark = bookmark; }

		public IBookmark Bookmark { get; }
	}

	/// <summary>A view whose bookmarks stand at other positions than the ones the IDE asks for.</summary>
	public interface IHasBookmarks
	{
		long ModifyPositionForBookmark(long nPosition);
	}

	public interface IBookmarkManager
	{
		event EventHandler<BookmarkEventArgs> BookmarkSet;

		event EventHandler<BookmarkEventArgs> BookmarkCleared;

		/// <summary>The bookmark at a position, or null.</summary>
		IBookmark GetBookmark(int nProjectHandle, Guid objectGuid, long nPosition);

		void ClearBookmark(int nProjectHandle, Guid objectGuid, long nPosition);
	}

	/// <summary>The bookmark manager: the bookmarks a caller set.</summary>
	public sealed class BookmarkManager : IBookmarkManager
	{
		/// <summary>The one of the running IDE.</summary>
		public static BookmarkManager Instance { get; } = new BookmarkManager();

		public sealed class Bookmark : IBookmark
		{
			internal Bookmark(int projectHandle, Guid objectGuid, long position)
			{
				ProjectHandle = projectHandle;
				ObjectGuid = objectGuid;
				Position = position;
			}

			public int ProjectHandle { get; }

			public Guid ObjectGuid { get; }

			public long Position { get; }
		}

		private readonly Dictionary<Tuple<int, Guid, long>, Bookmark> _bookmarks = new Dictionary<Tuple<int, Guid, long>, Bookmark>();

		public event EventHandler<BookmarkEventArgs> BookmarkSet;

		public event EventHandler<BookmarkEventArgs> BookmarkCleared;

		/// <summary>Sets a bookmark (replacing one at the same position) and raises BookmarkSet.</summary>
		public IBookmark SetBookmark(int nProjectHandle, Guid objectGuid, long nPosition)
		{
			var bookmark = new Bookmark(nProjectHandle, objectGuid, nPosition);
			_bookmarks[Tuple.Create(nProjectHandle, objectGuid, nPosition)] = bookmark;
			BookmarkSet?.Invoke(this, new BookmarkEventArgs(bookmark));
			return bookmark;
		}

		public IBookmark GetBookmark(int nProjectHandle, Guid objectGuid, long nPosition)
		{
			return _bookmarks.TryGetValue(Tuple.Create(nProjectHandle, objectGuid, nPosition), out var bookmark) ? bookmark : null;
		}

		/// <summary>Clears the bookmark at a position, if there is one, and raises BookmarkCleared.</summary>
		public void ClearBookmark(int nProjectHandle, Guid objectGuid, long nPosition)
		{
			var key = Tuple.Create(nProjectHandle, objectGuid, nPosition);
			if (_bookmarks.TryGetValue(key, out var bookmark) && _bookmarks.Remove(key))
				BookmarkCleared?.Invoke(this, new BookmarkEventArgs(bookmark));
		}
	}
}
