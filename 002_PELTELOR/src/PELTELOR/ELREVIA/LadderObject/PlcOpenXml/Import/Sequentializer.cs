/*
 * Turns the flat item list of an imported ladder network into nested PoxSequence trees, one rung
 * per NextSequence call. A cursor scans the item array for source items without primary inputs.
 * From each source, GetSinkItem follows first outputs to a sink, and an EulerianTraversal from
 * there supplies the start items. Each start item is walked forward, and forks become parallels up
 * to the traversal's stop item. Blocks take the items already walked as their primary input and
 * build their other inputs recursively, while outputs outside the traversal are cut from the
 * connection map and kept in an OpenBranchMap until the finished sequence applies them; placed
 * local ids go into a shared handled set.
 */
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Import {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Util;
    using DataModel;

    /// <summary>
    /// The cursor and the handled set carry over between NextSequence calls, and the connection map
    /// passed in is modified by cut-offs, so one instance is tied to one pass over one item array.
    /// </summary>
    internal sealed class Sequentializer {
        readonly PoxItemBase[] _items;
        readonly ConnectionMap _connectionMap;
        /// <summary>
        /// Vendor elements that are parallel branches whose source id resolves to a left power
        /// rail; NextSequence uses them to merge several source rungs into one parallel.
        /// </summary>
        readonly PoxVendorElement[] _topLevelBranches;
        /// <summary>
        /// Local ids already placed in a finished sequence; source scans and open-branch recording
        /// skip these.
        /// </summary>
        readonly HashSet<ulong> _handled = new HashSet<ulong>();
        /// <summary>
        /// Position in _items of the next candidate source; it only grows, so each item is examined
        /// at most once across all NextSequence calls.
        /// </summary>
        int _index;

        public Sequentializer(PoxItemBase[] items, ConnectionMap connectionMap) {
            ExceptionUtil.VerifyNotNull(items, nameof(items));
            ExceptionUtil.VerifyNotNull(connectionMap, nameof(connectionMap));

            this._items = items;
            this._connectionMap = connectionMap;

            // The generator is static and set only when unset, so it is shared by every PoxBlock;
            // it wraps the given items in a PoxSequence and sequences them.
            if(PoxBlock.SequenceGenerator == null)
                PoxBlock.SequenceGenerator = sequenceItems => new PoxSequence(sequenceItems).CreateSequence();

            // A vendor element counts only when AsParallelBranch returns a value and its first
            // component, the source id, maps to a left power rail.
            this._topLevelBranches = items.OfType<PoxVendorElement>().Where(ve => {
                Tuple<ulong, ulong[]> parallelBranch = ve.AsParallelBranch();
                return parallelBranch != null && connectionMap.GetItem(parallelBranch.Item1) is PoxLeftPowerRail;
            }).ToArray();
        }

        /// <summary>
        /// Returns null when no unhandled source remains. When the first rung shares an item with
        /// the targets of a top-level branch, every further source found before that branch element
        /// in _items becomes another branch, and all are returned as one parallel behind a new left
        /// power rail.
        /// </summary>
        public PoxSequence NextSequence() {
            PoxVendorElement topLevelBranch = null;
            PoxSequence seq = this.NextSequence(this._items.Length, ref topLevelBranch);
            if(seq == null)
                return null;
            
            if(topLevelBranch == null)
                return seq;

            List<PoxSequence> branches = new List<PoxSequence> { seq };
            // The branch element's position is the stop index, so only sources between the current
            // cursor and the element are gathered; if the cursor is already past it, the parallel
            // has a single branch.
            int index = Array.IndexOf(this._items, topLevelBranch);
            seq = this.NextSequence(index, ref topLevelBranch);
            while(seq != null) {
                branches.Add(seq);
                // Ends when no source remains before the stop index; that last call also sets
                // topLevelBranch back to null.
                seq = this.NextSequence(index, ref topLevelBranch);
            }
            PoxParallel parallel = new PoxParallel(branches.ToArray(), false, false);
            seq = new PoxSequence(new PoxItemBase[] { new PoxLeftPowerRail(), parallel });
            return seq;
        }

        /// <summary>
        /// Only the first sequence of a group looks up a top-level branch; once the ref is set,
        /// later calls keep it.
        /// </summary>
        PoxSequence NextSequence(int stopIndex, ref PoxVendorElement topLevelBranch) {
            PoxItemBase item = this.GetNextSourceItem(stopIndex);
            if(item == null) {
                topLevelBranch = null;
                return null;
            }

            PoxSequence sequence = this.CreateSequence(item);

            if(topLevelBranch == null) {
                topLevelBranch =
                    this._topLevelBranches.FirstOrDefault(tlb => {
                        // Only the sequence's top-level items are compared, not items nested in
                        // parallels or block inputs.
                        var start = sequence.Items.Select(item2 => item2.LocalId);
                        var goal = tlb.AsParallelBranch().Item2;
                        return start.Intersect(goal).Any();
                    });
            }

            return sequence;
        }

        /// <summary>
        /// A source is an item that has no primary input connection, is not yet handled, and is
        /// neither a left power rail nor a parallel-branch vendor element.
        /// </summary>
        PoxItemBase GetNextSourceItem(int stopIndex) {
            while(this._index < stopIndex) {
                PoxItemBase item = this._items[this._index];

                if(!this._handled.Contains(item.LocalId)
                    && !(item is PoxLeftPowerRail)
                    && !(item is PoxVendorElement v && v.AsParallelBranch() != null)
                    && !this._connectionMap.GetPrimaryInputConnections(item.LocalId).Any()) {
                    this._index++;
                    return item;
                }
                // Advancing on rejected items too is what lets the loop reach stopIndex and end.
                this._index++; //very important
            }
            return null;
        }

        /// <summary>
        /// Follows the first output of each item until one has no outputs. refs ends as the output
        /// list of the last item that had any; e.g. A→B, B→{C,D}, C without outputs gives sink C
        /// and refs {C,D}. refs stays null when the start item has no outputs.
        /// </summary>
        PoxItemBase GetSinkItem(PoxItemBase sourceItem, out ulong[] refs) {
            refs = null;
            while(true) {
                ulong[] outputConnections = this._connectionMap.GetOutputConnections(sourceItem.LocalId);
                if(outputConnections.Length == 0)
                    break;

                refs = outputConnections;
                sourceItem = this._connectionMap.GetItem(outputConnections[0]);
            }
            return sourceItem;
        }

        PoxSequence CreateSequence(PoxItemBase startItem) {
            PoxItemBase sinkItem = this.GetSinkItem(startItem, out ulong[] outRefIds);

            Debug.Assert(sinkItem != null);

            EulerianTraversal etrav = null;

            // Several targets at the last hop mean the sink is one of several ends, so a traversal
            // is built from each candidate to choose one.
            if(outRefIds != null && outRefIds.Length > 1) {
                List<EulerianTraversal> etravs = new List<EulerianTraversal>();

                int forks = 0;
                bool sequal = true;
                PoxItemBase[] sciLast = null;
                foreach(ulong outRefId in outRefIds) {
                    EulerianTraversal loopEtrav = new EulerianTraversal(this._connectionMap.GetItem(outRefId), this._connectionMap);
                    // forks is the largest start-item count over all candidates, and sequal stays
                    // true only while each candidate's start items equal the previous one's in
                    // order. E.g. start items [x] and [x,y] give forks 2 and sequal false, so the
                    // last candidate is used.
                    forks = Math.Max(forks, loopEtrav.StartItems.Length);
                    
                    if(sequal && sciLast != null && !sciLast.SequenceEqual(loopEtrav.StartItems))
                        sequal = false;
                    sciLast = loopEtrav.StartItems;
                    etravs.Add(loopEtrav);
                }
                if(forks == 1 || sequal) //use biggest group with smallest branches
                    etrav = etravs[0];
                else //use smallest group with biggest branches
                    etrav = etravs[etravs.Count - 1];

            }
            // Without a multi-way last hop, the traversal starts at the sink itself.
            if(etrav == null)
                etrav = new EulerianTraversal(sinkItem, this._connectionMap);



            // One open-branch map is shared by all branches of this sequence so it can be applied
            // to the combined result.
            OpenBranchMap openBranchMap = new OpenBranchMap();
            // Branches that end at an already filled block input come back null and are dropped.
            PoxSequence[] branches = etrav.StartItems
                .Select(item => this.CreateSequence(item, null, etrav, openBranchMap))
                .Where(sequence => sequence != null)
                .ToArray();

            PoxSequence result;
            if(branches.Length > 1) {
                PoxParallel poxParallel = new PoxParallel(branches, true);
                result = new PoxSequence(new PoxParallel[] { poxParallel });
            }
            else {
                // Single throws if every branch was dropped, so at least one start item must yield
                // a sequence.
                result = branches.Single();
            }

            // Open branches are applied after parallels are normalized; the special pass runs only
            // for entries the first pass left, and the assert expects the map to be drained.
            result.NormalizeParallels();

            result.ApplyOpenBranches(openBranchMap);
            if(!openBranchMap.IsEmpty)
                result.ApplySpecialOpenBranches(openBranchMap);
            Debug.Assert(openBranchMap.IsEmpty);

            // Marking comes after open branches are applied, so their items are recorded too, and
            // before blocks and assignments are normalized.
            result.VisitRecursively(item => {
                this._handled.Add(item.LocalId);
            });

            result.VisitRecursively(null, Sequentializer.NormalizeBlocks);

            result.VisitRecursively((item)=> {
                (item as PoxParallel)?.NormalizeIntermediateAssignments();
            });

            return result;
        }

        /// <summary>
        /// Walks until no next item remains or stopItem is reached; stopItem itself is not added,
        /// so the caller adds the join point. Returns null when a block on the way already had a
        /// primary input, which discards the branch.
        /// </summary>
        PoxSequence CreateSequence(PoxItemBase startItem, PoxItemBase stopItem, EulerianTraversal traversal, OpenBranchMap openBranchMap) {
            PoxSequence result = new PoxSequence();

            PoxItemBase walk = startItem;
            while(walk != null && walk != stopItem) {
                ulong walkLocalId = walk.LocalId;
                ulong[] outputConnections = this._connectionMap.GetOutputConnections(walkLocalId);
                // Only outputs inside the traversal steer the walk; the others are handed to
                // RecordOpenBranches.
                ulong[] outputRefLocalIdsUsed = outputConnections.Where(traversal.Contains).ToArray();

                this.AddToSequence(result, ref walk, outputRefLocalIdsUsed, traversal, openBranchMap, out bool endsAtExistingBlockInput);

                if(endsAtExistingBlockInput)
                    return null;

                // Uses the full output list read before the step, whose first entry keys the open
                // branches.
                this.RecordOpenBranches(outputConnections, traversal, openBranchMap);
            }
            return result;
        }

        /// <summary>
        /// A block first takes everything already in the sequence as its primary input, so it
        /// becomes the first item of the sequence.
        /// </summary>
        void AddToSequence(PoxSequence sequence, ref PoxItemBase walk, ulong[] refLocalIdsUsed, EulerianTraversal traversal, OpenBranchMap openBranchMap, out bool endsAtExistingBlockInput) {
            endsAtExistingBlockInput = false;
            if(walk is PoxBlock block)
                this.HandleBlockAddition(sequence, block, out endsAtExistingBlockInput);

            sequence.Items.Add(walk);

            switch(refLocalIdsUsed.Length) {
                case 0:
                    walk = null;
                    break;

                case 1:
                    walk = this._connectionMap.GetItem(refLocalIdsUsed[0]);
                    break;

                default:
                    // The stop item is where the forked paths rejoin; each branch is walked up to
                    // it but excludes it, and the walk resumes there so it is added once, after
                    // the parallel.
                    PoxItemBase branchStopItem = traversal.GetStopItem(walk);

                    var branches = refLocalIdsUsed
                        .Select(localId => this._connectionMap.GetItem(localId))
                        .Select(branchStartItem => this.CreateSequence(branchStartItem, branchStopItem, traversal, openBranchMap))
                        .Where(branch => branch != null);

                    // Branches that ran into an already filled block input are left out of the
                    // parallel.
                    PoxParallel branch1 = new PoxParallel(branches.ToArray(), true);
                    sequence.Items.Add(branch1);

                    walk = branchStopItem;

                    break;
            }
        }

        void HandleBlockAddition(PoxSequence sequence, PoxBlock block, out bool endsAtExistingBlockInput) {
            // Pin 0 is filled from the walk so far; pins from index 1 take their inputs from the
            // connection map.
            Sequentializer.HandleBlockAdditionPrimaryInput(sequence, block, out endsAtExistingBlockInput);

            for(int i = 1; i < block.RefLocalIds.Length; i++)
                this.HandleBlockAdditionSecondaryInput(block, i);
        }

        static void HandleBlockAdditionPrimaryInput(PoxSequence sequence, PoxBlock block, out bool endsAtExistingBlockInput) {
            // The items are copied before Clear, so the branch handed to the block is not the list
            // that gets emptied.
            PoxItemBase[] primaryInputItems = sequence.Items.ToArray();
            Sequentializer.AddBlockInputBranch(block, 0, primaryInputItems, out endsAtExistingBlockInput);
            sequence.Items.Clear();
        }

        void HandleBlockAdditionSecondaryInput(PoxBlock block, int pinIndex) {
            ulong[] inputConnections = this._connectionMap.GetInputConnections(block.LocalId, pinIndex);
            if(inputConnections.Length == 0)
                return;

            // The pin is cut off in the connection map before its input branches are sequenced.
            this._connectionMap.CutOffBlockInput(block.LocalId, pinIndex);

            // Each input connection is traced back along primary inputs to its source, and a
            // source shared by several connections is sequenced once.
            var inputBranches =
                inputConnections
                    .Select(inputRefLocalId => this.GetStartItem(inputRefLocalId).LocalId)
                    .Distinct()
                    .Select(lid => this._connectionMap.GetItem(lid))
                    .ToArray();

            PoxSequence lastSequence = null;
            foreach(PoxItemBase inputStartItem in inputBranches) {
                // A source is skipped when it already begins a branch of the parallel at the head
                // of the previously built sequence; only that immediately previous sequence is
                // checked.
                if(!this.IsStartItemsAlreadyContainedInParallel(lastSequence, inputStartItem, false)) {
                    lastSequence = this.CreateSequence(inputStartItem);
                    Sequentializer.AddBlockInputBranch(block, pinIndex, lastSequence.Items, out bool _);
                }
            }
        }

        /// <summary>
        /// Recurses through a leading parallel into its branches and their own leading parallels;
        /// only inside a parallel does a first item equal to inputStartItem match, so a plain
        /// top-level sequence never counts.
        /// </summary>
        bool IsStartItemsAlreadyContainedInParallel(PoxSequence lastSequence, PoxItemBase inputStartItem, bool inParallel) {
            if(lastSequence != null && lastSequence.Items.Any() && lastSequence.Items[0] is PoxParallel parallel) {
                bool contained = false;
                foreach(PoxSequence branch in parallel.Branches)
                    contained |= this.IsStartItemsAlreadyContainedInParallel(branch, inputStartItem, true);
                return contained;
            }
            else if(inParallel && lastSequence != null && lastSequence.Items.Any() && lastSequence.Items[0].Equals(inputStartItem)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty pin takes the branch directly; a pin holding only a closed parallel gets the
        /// branch added to it; any other content is wrapped with the new branch into a new closed
        /// parallel, e.g. pin [a, b] plus branch [c] becomes [Parallel([a, b], [c])].
        /// </summary>
        static void AddBlockInputBranch(PoxBlock block, int pinIndex, IEnumerable<PoxItemBase> branch, out bool inputBranchAlreadyExisted) {
            List<PoxItemBase> inputSequence = block.GetInputSequenceList(pinIndex);

            inputBranchAlreadyExisted = inputSequence.Any();

            switch(inputSequence.Count) {
                case 0:
                    // add item directly
                    List<PoxItemBase> branchList = branch.ToList();
                    // Assignment handling and tail closing apply only to the first branch a pin
                    // receives; the other cases skip them.
                    Sequentializer.HandleIntermediateAssignments(branchList);
                    Sequentializer.CloseTailBranch(branchList);
                    inputSequence.AddRange(branchList);
                    break;

                case 1 when inputSequence[0] is PoxParallel parallel1 && parallel1.Closed:
                    // add new branch
                    parallel1.Branches.Add(new PoxSequence(branch));
                    break;

                default:
                    // encapsulate existing items in branch and add both in a new parallel
                    PoxParallel parallel2 = new PoxParallel(new PoxSequence[] { new PoxSequence(inputSequence.ToArray()), new PoxSequence(branch) }, true);
                    inputSequence.Clear();
                    inputSequence.Add(parallel2);
                    break;
            }
        }

        /// <remarks>
        /// <para>From InfoPub.chm:</para>
        /// <para><b>Writing Functions</b></para>
        /// <para>Conceptual problems arise when a single connection forks and enters two
        /// Functions. Therefore, Functions must be inserted into the net before putting them
        /// to use in the graphics: First the outputs are formed as an <b>Assignment Sequence</b>.
        /// There are then no more problems with multiple inputs.</para>
        /// </remarks>
        static void HandleIntermediateAssignments(List<PoxItemBase> sequence) {
            // Descends through trailing parallels by their first branch until it finds a terminal
            // or anything else. E.g. [contact, coil] becomes [contact, Parallel([], [coil])].
            while(true) {
                PoxItemBase last = sequence.LastOrDefault();
                if(Sequentializer.IsTerminal(last)) {
                    sequence.RemoveAt(sequence.Count - 1);
                    PoxParallel parallel = new PoxParallel(new PoxSequence[] { new PoxSequence(Enumerable.Empty<PoxItemBase>()), new PoxSequence(new PoxItemBase[] { last }) }, false, true);
                    sequence.Add(parallel);
                    break;
                }
                else if(last is PoxParallel p) {
                    // Rebinding the local makes the next edit land in the nested branch's item
                    // list instead of the outer list.
                    sequence = p.Branches.QuickFirst().Items;
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Replaces an open trailing parallel with a closed one holding the same branches, unless
        /// it is already closed, its first branch is empty or missing, or any branch ends in a
        /// terminal item.
        /// </summary>
        static void CloseTailBranch(IList<PoxItemBase> sequence) {
            PoxParallel tail = sequence.LastOrDefault() as PoxParallel;
            if(tail == null)
                return;

            if(tail.Closed)
                return;

            int firstBranchItemCount = tail.Branches.FirstOrDefault()?.Items?.Count ?? 0;
            if(firstBranchItemCount <= 0)
                return;

            if(tail.Branches.Any(br => Sequentializer.IsTerminal(br.Items.LastOrDefault())))
                return;

            sequence.RemoveAt(sequence.Count - 1);

            PoxParallel result = new PoxParallel(tail.Branches.ToArray(), closed: true);
            
            sequence.Add(result);
        }

        static bool IsTerminal(PoxItemBase item) {
            // Coils, output variables, returns and jumps count as rung ends.
            return item is PoxCoil || item is PoxOutVariable || item is PoxReturn || item is PoxJump;
        }

        /// <summary>
        /// Follows the first primary input of each item back until one has none; an item without
        /// primary inputs returns itself.
        /// </summary>
        PoxItemBase GetStartItem(ulong refLocalId) {
            PoxItemBase startItem = this._connectionMap.GetItem(refLocalId);
            PoxItemBase nextStartItem = startItem;
            while(nextStartItem != null) {
                startItem = nextStartItem;
                ulong[] primaryInputConnections = this._connectionMap.GetPrimaryInputConnections(nextStartItem.LocalId);
                nextStartItem = null;
                if(primaryInputConnections.Any())
                    nextStartItem = this._connectionMap.GetItem(primaryInputConnections[0]);
            }
            return startItem;
        }

        /// <summary>
        /// The first output id keys the open branches; if the map already holds it, this fork was
        /// recorded before and is left alone.
        /// </summary>
        void RecordOpenBranches(IReadOnlyList<ulong> refLocalIds, EulerianTraversal traversal, OpenBranchMap openBranchMap) {
            if(refLocalIds.Count == 0)
                return;

            ulong mainRefLocalId = refLocalIds[0];
            if(openBranchMap.Contains(mainRefLocalId))
                return;

            ulong[] openLocalIds = refLocalIds.Where(rlid => !traversal.Contains(rlid)).ToArray(); //don't put Where() inside ForEach(...), we need this actual ToArray() instance
            
            // Every output outside the traversal is cut off, handled or not, before any open
            // branch is sequenced, because the query below is lazy and runs only at
            // Distinct().ToArray().
            foreach(ulong refLocalId in openLocalIds)
                this._connectionMap.CutOff(refLocalId);

            var distinctStarts = 
                    openLocalIds
                        .Where(rlid => !this._handled.Contains(rlid))
                        .Select(rlid => {
                            PoxItemBase poxItem = this._connectionMap.GetItem(rlid);
                            return this.CreateSequence(poxItem);
                        });
            var openBranches = distinctStarts.Distinct().ToArray(); //distinct: same instance should be passed to map once

            if(openBranches.Length == 0)
                return;
            this.RecordOpenBranches_AddToOpenBranchmap(mainRefLocalId, openBranchMap, openBranches);
        }

        /// <summary>
        /// Compares the first RefLocalIds entry of each non-empty branch's leftmost item with the
        /// previous one. When all agree, the branches are stored together under mainRefLocalId;
        /// when any differs, each non-empty branch is stored alone under its leftmost item's local
        /// id.
        /// </summary>
        void RecordOpenBranches_AddToOpenBranchmap(ulong mainRefLocalId, OpenBranchMap openBranchMap, PoxSequence[] branches) {
            bool different = false;
            ulong[][] refLocalIds1 = null;

            ulong[][] refLocalIds2;

            foreach(PoxSequence branch in branches) {
                if(branch.Items.Count == 0)
                    continue;

                refLocalIds2 = GetLeftmostSequenceItem(branch).RefLocalIds;

                if(refLocalIds1 != null && refLocalIds1.Length > 0 && !refLocalIds1[0].SequenceEqual(refLocalIds2[0])) {
                    different = true;
                    break;
                }

                refLocalIds1 = refLocalIds2;
            }

            if(different) {
                foreach(PoxSequence branch in branches) {
                    if(branch.Items.Count == 0)
                        continue;

                    ulong localId = GetLeftmostSequenceItem(branch).LocalId;
                    openBranchMap.Add(localId, new PoxSequence[] { branch });
                }
            }
            else {
                // Empty branches are kept here, since the whole array is stored.
                openBranchMap.Add(mainRefLocalId, branches);
            }
        }

        /// <summary>
        /// Items before a block are moved into its primary input, so the left end is found by
        /// descending through pin 0 of leading blocks until a non-block or an empty input.
        /// </summary>
        internal static PoxItemBase GetLeftmostSequenceItem(PoxSequence branch) {
            Debug.Assert(branch.Items.Count > 0);

            PoxItemBase result = branch.Items[0];
            while(result is PoxBlock block) {
                List<PoxItemBase> inputSequenceList = block.GetInputSequenceList(0);
                if(inputSequenceList.Count <= 0)
                    break;

                result = inputSequenceList[0];
            }
            return result;
        }

        /// <summary>
        /// Count is read on every pass, and each block receives the list together with its own
        /// index.
        /// </summary>
        static void NormalizeBlocks(List<PoxItemBase> items, bool topLevel) {
            for(int i = 0; i < items.Count; i++) {
                (items[i] as PoxBlock)?.Normalize(items, i);
            }
        }
    }
}
