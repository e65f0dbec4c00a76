/*
 * Keeps a lookup from a local id to the branch sequences still open under that id. Callers store
 * branches with Add, check for them with Contains or IsEmpty, and take them back out with
 * GetAndRemove or GetOnly, or read referenced ids from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Import
{
	internal sealed class OpenBranchMap
	{
		private readonly Dictionary<ulong, PoxSequence[]> _map = new Dictionary<ulong, PoxSequence[]>();

		public bool IsEmpty => _map.Count == 0;

		public bool Contains(ulong localId)
		{
			return _map.ContainsKey( localId );
		}

		/// <summary>
		/// Returns null when the id is absent. The removal is then a no-op.
		/// </summary>
		public PoxSequence[] GetAndRemove(ulong localId)
		{
			_map.TryGetValue( localId, out PoxSequence[] branches );
			_map.Remove( localId );

			return branches;
		}

		public PoxSequence[] GetOnly(ulong localId)
		{
			_map.TryGetValue( localId, out PoxSequence[] branches );

			return branches;
		}

		internal bool GetIdsOfItems(out ulong[] ids)
		{
			ids = Array.Empty<ulong>();

			if (IsEmpty)
			{
				return false;
			}

			ids = _map.Keys.ToArray();

			return true;
		}

		/// <summary>
		/// Goes through the branches in order and keeps the RefLocalIds of the leftmost item of
		/// each, so the last branch wins. It stops at the first empty branch and returns whatever
		/// it had so far, which is an empty array if that is the first branch.
		/// </summary>
		internal ulong[][] GetIdsOfItems(ulong itemID)
		{
			var ids = new ulong[0][];
			if (!IsEmpty)
			{
				if (_map.TryGetValue(itemID, out var branches))
				{
					foreach (PoxSequence branch in branches)
					{
						if (branch.Items.Count == 0)
						{
							return ids;
						}
						PoxItemBase item = Sequentializer.GetLeftmostSequenceItem( branch );
						ids = item.RefLocalIds;
					}
				}
			}

			return ids;
		}

		public void Add(ulong localId, PoxSequence[] branches)
		{
			_map.Add( localId, branches );
		}
	}
}
