/*
 * Keeps a registry that links each ladder object to its path and to a 48-bit id made from a hash
 * of that path. It converts between a path with an optional part plus an offset, and a packed long
 * position. Add fills four dictionaries in one step, so a lookup works from object, path or id
 * alike. Convert in either direction uses PositionHelper to split or join the id and a 16-bit
 * offset. It uses LadderInternalPositionHelper to carry the part in that offset. An object must be
 * added before either Convert can resolve it.
 */
using System;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ElreVia.Utilities;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject;
using System.Diagnostics;
using System.Text;
using System.Security.Cryptography;


namespace PELTELOR.ELREVIA.LadderObject.Identification
{
	sealed class IdentificationModel : IIdentificationModel
	{
		public void Add(object obj, ILadderPath path)
		{
			ExceptionUtil.VerifyNotNull(obj, "obj");
			ExceptionUtil.VerifyNotNull(path, "path");

			ILadderPath tempPath;
			// The same instance may not be registered under a second path, so GetPath always has a
			// single answer.
			if (_paths.TryGetValue(obj, out tempPath))
			{
				throw new InvalidOperationException(String.Format("Same object instance found at two paths: {0} and {1}.", tempPath, path));
			}

			if (_objectsByPath.ContainsKey(path))
			{
				throw new InvalidOperationException(String.Format("Path {0} is not unique.", path));
			}

			// The id is a hash of the path text, so two paths whose ids collide make the first Add
			// below throw. Because that Add runs first, no dictionary is left half-filled.
			long posId = CalculatePositionId(path);
			// fill dictionaries
			_objectsByPositionId.Add(posId, obj);
			_objectsByPath.Add(path, obj);
			_positionIds.Add(obj, posId);
			_paths.Add(obj, path);
		}

		public ILadderPath Convert(long position, out Int16 offset)
		{
			long id;
			Int16 externalOffset;
			PositionHelper.SplitPosition(position, out id, out externalOffset);
			object obj;
			ILadderPath path;
			// An id that was never registered yields null and offset 0 instead of an exception.
			if (!_objectsByPositionId.TryGetValue(id, out obj) || !_paths.TryGetValue(obj, out path))
			{
				offset = 0;
				return null;
			}
			LadderPathPart part = LadderInternalPositionHelper.GetPathAndInternalOffset(obj, externalOffset, out offset);
			if (part != LadderPathPart.None)
			{
				path = path.WithPart(part);
			}

			return path;
		}

		public long Convert(ILadderPath path, Int16 offset)
		{
			ExceptionUtil.VerifyNotNull(path, "path");

			// The id always comes from the path without its part, because the part travels in the
			// top bits of the offset.
			long id = CalculatePositionId(path.WithoutPart());
			Int16 externalOffset = LadderInternalPositionHelper.GetExternalOffset(this, path, offset);
			return PositionHelper.CombinePosition(id, externalOffset);
		}

		public object GetObject(ILadderPath path)
		{
			ExceptionUtil.VerifyNotNull(path, "path");
			object obj;
			_objectsByPath.TryGetValue(path, out obj);
			return obj;
		}

		public object GetObject(long position)
		{
			long id;
			Int16 offset;
			object obj;
			PositionHelper.SplitPosition(position, out id, out offset);
			_objectsByPositionId.TryGetValue(id, out obj);
			return obj;
		}

		public ILadderPath GetPath(object obj)
		{
			ExceptionUtil.VerifyNotNull(obj, "obj");
			ILadderPath path;
			_paths.TryGetValue(obj, out path);
			return path;
		}

		public long GetPositionId(object obj)
		{
			ExceptionUtil.VerifyNotNull(obj, "obj");
			long id;
			_positionIds.TryGetValue(obj, out id);
			// An unregistered object yields 0 instead of an error.
			return id;
		}

		private readonly Dictionary<long, Object> _objectsByPositionId = new Dictionary<long, object>();

		private readonly Dictionary<ILadderPath, Object> _objectsByPath
			= new Dictionary<ILadderPath, object>();

		private readonly Dictionary<object, long> _positionIds
			= new Dictionary<object, long>();

		private readonly Dictionary<object, ILadderPath> _paths
			= new Dictionary<object, ILadderPath>();

		private static long CalculatePositionId(ILadderPath path)
		{
			Debug.Assert(path != null);
			Debug.Assert(path.Part == LadderPathPart.None);
			using (SHA1Managed hash = new SHA1Managed()) {
				string str = path.ToString();
				byte[] str2Bytes = Encoding.UTF8.GetBytes(str);
				byte[] hashBytes = hash.ComputeHash(str2Bytes);
				long id = 0;
				// Packs the first six hash bytes, big-endian, into 48 bits. For example, bytes 01
				// 02 03 04 05 06 give 0x010203040506. A 48-bit value is never negative, so
				// Math.Abs leaves it unchanged.
				for (int i = 0; i < 6; i++) {
					id <<= 8;
					id |= hashBytes[i];
				}
				return Math.Abs(id);
			}
		}
	}
}
