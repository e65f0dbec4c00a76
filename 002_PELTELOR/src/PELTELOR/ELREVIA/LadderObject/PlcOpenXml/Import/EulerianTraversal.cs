/*
 * Walks back from a sink item along primary input connections, skipping the left power rail, and
 * records an Euler tour. Each item is recorded with its depth, once on arrival and again after
 * each of its inputs is walked. The tour answers Contains, yields the start items that have no
 * primary inputs, and lets GetStopItem find the shallowest entry between an item's first and last
 * appearances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Import
{
    internal sealed class EulerianTraversal
    {
        private readonly List<Tuple<PoxItemBase, int>> _list = new List<Tuple<PoxItemBase, int>>();
        private readonly HashSet<ulong> _set = new HashSet<ulong>();

        public EulerianTraversal(PoxItemBase sinkItem, ConnectionMap connectionMap)
        {
            ExceptionUtil.VerifyNotNull(sinkItem, "sinkItem");
            ExceptionUtil.VerifyNotNull(connectionMap, "connectionMap");

            this.Traverse(sinkItem, 0, connectionMap);

            foreach (var localId in _list.Select(tuple => tuple.Item1.LocalId))
            {
                _set.Add(localId);
            }

            var startItems = new List<PoxItemBase>();
            foreach (var item in _list.Select(tuple => tuple.Item1))
            {
                if (connectionMap.GetPrimaryInputConnections(item.LocalId, true).Length == 0)
                {
                    startItems.Add(item);
                }
            }

            // An item reached along several paths appears more than once in the tour, so repeats
            // are dropped.
            this.StartItems = startItems.Distinct().ToArray();
        }

        public bool Contains(ulong localId)
        {
            return _set.Contains(localId);
        }

        public PoxItemBase[] StartItems { get; }

        /// <summary>
        /// Ties go to the earliest entry; an item seen once or not at all gives null. E.g. sink S
        /// fed by A and B, both fed by X: the tour is S0 A1 X2 A1 S0 B1 X2 B1 S0, and for X the
        /// entries between indices 2 and 6 are A1, S0, B1, so S is returned.
        /// </summary>
        public PoxItemBase GetStopItem(PoxItemBase item)
        {
            var first = _list.FindIndex(tuple => tuple.Item1.LocalId == item.LocalId);
            var last = _list.FindLastIndex(tuple => tuple.Item1.LocalId == item.LocalId);

            PoxItemBase stopItem = null;
            var minRank = int.MaxValue;
            for (var i = first + 1; i < last; i++)
            {
                var tuple = _list[i];
                var rank = tuple.Item2;

                if (rank < minRank)
                {
                    stopItem = tuple.Item1;
                    minRank = rank;
                }
            }

            return stopItem;
        }

        private void Traverse(PoxItemBase walkItem, int i, ConnectionMap connectionMap)
        {
            _list.Add(new Tuple<PoxItemBase, int>(walkItem, i));

            var unsortedRefLocalIds = connectionMap.GetPrimaryInputConnections(walkItem.LocalId, true);
            foreach (var refLocalId in unsortedRefLocalIds)
            {
                var refItem = connectionMap.GetItem(refLocalId);

                this.Traverse(refItem, i + 1, connectionMap);

                _list.Add(new Tuple<PoxItemBase, int>(walkItem, i));
            }
        }
    }
}
