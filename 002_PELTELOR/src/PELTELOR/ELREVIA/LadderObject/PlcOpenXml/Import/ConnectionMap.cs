/*
 * Builds a two-way connection graph over ladder items keyed by local id: for each item, the source
 * ids feeding each of its input pins and the ids of the items that consume its output. The
 * constructor registers all items before wiring any connection, because an input may refer to an
 * item listed later. It then sorts every list by the referenced item's position in the array, so
 * queries return ids in document order. Queries read these sorted lists, and the cut-off methods
 * remove edges on both the input and the output side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Import
{
    internal sealed class ConnectionMap
    {
        private readonly Dictionary<ulong, PoxItemBase> _items = new Dictionary<ulong, PoxItemBase>();
        private readonly Dictionary<ulong, InputConnections> _inputConnections = new Dictionary<ulong, InputConnections>();
        private readonly Dictionary<ulong, OutputConnections> _outputConnections = new Dictionary<ulong, OutputConnections>();

        public ConnectionMap(PoxItemBase[] items)
        {
            ExceptionUtil.VerifyNotNull(items, "items");

            // rank is each item's position in the array; indices keeps it only for the sorting
            // pass.
            var rank = 0;
            var indices = new Dictionary<ulong, int>();
            foreach (var item in items)
            {
                AddItem(item, rank++, indices);
            }

            // Runs after all items are registered, so a reference to an item later in the array
            // resolves both here and in IsSimpleInput.
            foreach (var item in items)
            {
                AddConnections(item);
            }

            // E.g. items with ids 5, 3, 9 at positions 0, 1, 2 turn the set {9, 5} into [5, 9].
            foreach (var ic in _inputConnections.Values)
            {
                ic.OrderByIndex(indices);
            }
            foreach (var oc in _outputConnections.Values)
            {
                oc.OrderByIndex(indices);
            }
        }

        public PoxItemBase GetItem(ulong localId)
        {
            return _items[localId];
        }

        /// <summary>
        /// An item with no input pins yields an empty array, because GetInputConnections returns
        /// before indexing with the -1 pin index.
        /// </summary>
        public ulong[] GetPrimaryInputConnections(ulong localId, bool omitLeftPowerRail = true)
        {
            return this.GetInputConnections(localId, _inputConnections[localId].PrimaryPinIndex, omitLeftPowerRail);
        }

        public ulong[] GetInputConnections(ulong localId, int pinIndex, bool omitLeftPowerRail = true)
        {
            var ic = _inputConnections[localId];

            if (ic.Lists.Length == 0)
            {
                return Array.Empty<ulong>();
            }

            // Power-rail sources are dropped unless asked for, so an input fed only by the left
            // rail reports no sources by default.
            return ic.Lists[pinIndex].Where(rlid => !omitLeftPowerRail || !(_items[rlid] is PoxLeftPowerRail)).ToArray();
        }

        public ulong[] GetOutputConnections(ulong localId, bool omitRightPowerRail = true)
        {
            return _outputConnections[localId].List.Where(rlid => !omitRightPowerRail || !(_items[rlid] is PoxRightPowerRail)).ToArray();
        }

        /// <summary>
        /// Clears only the primary pin's sources but removes localId from every item's output list;
        /// sources recorded on the item's other pins stay.
        /// </summary>
        public void CutOff(ulong localId)
        {
            _inputConnections[localId].CutOff();

            foreach (var oc in _outputConnections.Values)
            {
                oc.Remove(localId);
            }
        }

        public void CutOffBlockInput(ulong blockLocalId, int pinIndex)
        {
            // Read before clearing and with rails included, because these ids are needed to remove
            // the block from each source's output list.
            var refLocalIds = this.GetInputConnections(blockLocalId, pinIndex, false);
            _inputConnections[blockLocalId].CutOff(pinIndex);

            foreach (var refLocalId in refLocalIds)
            {
                _outputConnections[refLocalId].Remove(blockLocalId);
            }
        }

        private void AddItem(PoxItemBase item, int index, Dictionary<ulong, int> indices)
        {
            try
            {
                var pinCount = item.RefLocalIds != null ? item.RefLocalIds.Length : 0;

                _items.Add(item.LocalId, item);
                indices.Add(item.LocalId, index);
                _inputConnections.Add(item.LocalId, new InputConnections(pinCount));
                _outputConnections.Add(item.LocalId, new OutputConnections());
            }
            catch (ArgumentException)
            {
                // The first Add throws on a duplicate id before any entry is added, and this
                // becomes an InvalidOperationException.
                throw new InvalidOperationException(string.Format("Multiple items with localId={0} exist.", item.LocalId));
            }
        }

        private void AddConnections(PoxItemBase item)
        {
            var pinCount = item.RefLocalIds != null ? item.RefLocalIds.Length : 0;

            for (var pinIndex = 0; pinIndex < pinCount; pinIndex++)
            {
                var refLocalIds = item.RefLocalIds?[pinIndex] ?? Array.Empty<ulong>();
                var isComplex = !this.IsSimpleInput(refLocalIds);

                _inputConnections[item.LocalId].Add(pinIndex, refLocalIds, isComplex);

                foreach (var refLocalId in refLocalIds)
                {
                    try
                    {
                        _outputConnections[refLocalId].Add(item.LocalId);
                    }
                    catch (KeyNotFoundException)
                    {
                        // A reference to an unregistered id is reported with both ids.
                        throw new InvalidOperationException(
                            string.Format("Element with localId={0} is connected to another element with refLocalId={1} which does not exist.", item.LocalId, refLocalId));
                    }
                }
            }
        }

        /// <summary>
        /// Simple means unconnected, or fed by exactly one item that is a PoxInVariable or
        /// PoxInOutVariable; anything else is complex.
        /// </summary>
        private bool IsSimpleInput(IReadOnlyList<ulong> refLocalIds)
        {
            switch (refLocalIds.Count)
            {
                case 0:
                    return true;
                case 1:
                    _items.TryGetValue(refLocalIds[0], out var item1);
                    return (item1 is PoxInVariable) || (item1 is PoxInOutVariable);
                default:
                    return false;
            }
        }

        private sealed class InputConnections
        {
            private readonly HashSet<ulong>[] _sets;
            /// <summary>
            /// Index of the first pin that received a complex input, or -1 while none has.
            /// </summary>
            private int _primaryPinIndex = -1;

            public InputConnections(int inputPinCount)
            {
                _sets = new HashSet<ulong>[inputPinCount];

                for (var i = 0; i < inputPinCount; i++)
                {
                    _sets[i] = new HashSet<ulong>();
                }
            }

            public List<ulong>[] Lists { get; private set; }

            /// <summary>
            /// Falls back to pin 0 when no pin is complex, and stays -1 only for an item with no
            /// pins. E.g. pins [inVar], [a, b], [c] give 1; pins [inVar], [] give 0.
            /// </summary>
            public int PrimaryPinIndex
            {
                get
                {
                    if ((_primaryPinIndex < 0) && (_sets.Length != 0))
                    {
                        return 0;
                    }

                    return _primaryPinIndex;
                }
            }

            public void Add(int pinIndex, IEnumerable<ulong> refLocalIds, bool isComplex)
            {
                foreach (var refLocalId in refLocalIds)
                {
                    _sets[pinIndex].Add(refLocalId);
                }

                // Any addition invalidates the ordered lists until OrderByIndex runs again.
                this.Lists = null;

                if (!isComplex || (_primaryPinIndex >= 0))
                {
                    return;
                }

                _primaryPinIndex = pinIndex;
            }

            public void CutOff()
            {
                this.CutOff(PrimaryPinIndex);
            }

            public void CutOff(int pinIndex)
            {
                if (_sets.Length == 0)
                {
                    return;
                }

                _sets[pinIndex].Clear();
                // Lists is null before OrderByIndex runs, and then only the set is cleared.
                Lists?[pinIndex]?.Clear();
            }


            public void OrderByIndex(IReadOnlyDictionary<ulong, int> indices)
            {
                // Every referenced id has an entry in indices, because AddConnections has already
                // rejected unknown ids.
                Lists = _sets.Select(set => set.OrderBy(refLocalId => indices[refLocalId]).ToList()).ToArray();
            }
        }

        private sealed class OutputConnections
        {
            private readonly HashSet<ulong> _set = new HashSet<ulong>();

            public List<ulong> List { get; private set; }

            public void Add(ulong refLocalId)
            {
                _set.Add(refLocalId);
                this.List = null;
            }

            public void Remove(ulong refLocalId)
            {
                _set.Remove(refLocalId);
                List?.Remove(refLocalId);
            }

            public void OrderByIndex(IReadOnlyDictionary<ulong, int> indices)
            {
                List = _set.OrderBy(refLocalId => indices[refLocalId]).ToList();
            }
        }
    }
}
