using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel;
using PELTELOR.ELREVIA.LadderObject.Util;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Import
{
    /// <summary>
    /// A sequence of <see cref="PoxItemBase"/>.
    /// </summary>
    internal sealed class PoxSequence : IEquatable<PoxSequence>
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public PoxSequence() { }

        /// <summary>
        /// <param name="items">Sets the <see cref="Items"/>.</param>
        /// </summary>
        public PoxSequence(IEnumerable<PoxItemBase> items)
            : this(items?.ToList())
        {
        }

        /// <summary>
        /// <param name="items">Sets the <see cref="Items"/>.</param>
        /// </summary>
        public PoxSequence(List<PoxItemBase> items)
        {
            items.VerifyNotNull(nameof(items));
            // The list is stored as given rather than copied, so later changes by the caller show
            // up in Items.
            Items = items;
        }

        /// <summary>
        /// The items of the <see cref="PoxSequence"/>.
        /// </summary>
        public List<PoxItemBase> Items { get; } = new List<PoxItemBase>();

        /// <summary>
        /// Determines if this <see cref="PoxSequence"/> equals the given object.
        /// </summary>
        /// <param name="other">The object to compare to.</param>
        /// <returns><code>true</code> if the two objects are equal; otherwise <code>false</code>.</returns>
        public bool Equals(PoxSequence other)
        {
            // Equality is order-sensitive and compares items pairwise, and two empty sequences are
            // equal.
            return other != null
                && Items.Count == other.Items.Count
                && Enumerable.Range(0, Items.Count)
                    .All(n => Items[n].Equals(other.Items[n]));
        }

        /// <summary>
        /// Determines if this <see cref="PoxSequence"/> equals the given object.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns><code>true</code> if the two objects are equal; otherwise <code>false</code>.</returns>
        public override bool Equals(object obj)
        {
            var seq = obj as PoxSequence;
            return seq != null && Equals(seq);
        }

        /// <summary>Serves as a hash function for this type.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object"></see>.</returns>
        public override int GetHashCode()
        {
            // The hash follows the current Items, so it changes whenever the list changes.
            var hash = GetType().GetHashCode();

            // unchecked lets the hash wrap on overflow instead of throwing. For type hash t and
            // item hashes a, b the result is 289t + 17a + b, so the order of the items matters.
            return Items.Aggregate(hash, (current, item) => unchecked((17 * current) + item.GetHashCode()));
        }

        /// <summary>
        /// Promote the items of the inner <see cref="PoxSequence"/>s of <see cref="PoxParallel"/>s in this
        /// <see cref="PoxSequence"/> to this level, if the <see cref="PoxParallel"/> has only 1 inner 
        /// <see cref="PoxSequence"/>. Remove <see cref="PoxParallel"/>s that do not have any inner
        /// sequences.
        /// </summary>
        public void NormalizeParallels()
        {
            NormalizeParallels(Items);
        }

        /// <summary>
        /// Internal implementation of <see cref="NormalizeParallels"/>.
        /// </summary>
        /// <param name="sequenceItems"><see cref="List{PoxItemBase}"/> to process.</param>
        public static void NormalizeParallels(List<PoxItemBase> sequenceItems)
        {
            // we need to continue normalizing if we normalized a parallel element that has another parallel element as
            // the first item in that branch as this can result in additional normalization
            // example:
            // - - - {1} - - -
            //                       |
            // - - - [2] - - -
            //       |
            //       +-- - -[3]- - -
            // where only one branch in {1} for 2, and [2] has one branch [3] will
            // yield in
            // - - - [2] - - -
            //       |
            //       +-- - -[3]- - -
            // which needs to be normalized further, as the branch of [2] only contains [3] which has a sequence with
            // one branch with direct sequence

            bool done;

            // Repeats whole passes until one pass reports nothing left to do. Termination
            // therefore depends on Normalize eventually returning true.
            do
            {
                done = DoNormalizeParallels(sequenceItems);
            }
            while (!done);
        }

        /// <summary>
        /// Tries to perform the parallel normalization whithout considering if the normalization of the parallel
        /// element might result in another parallel element to advance to the first position in this sequence, allowing
        /// to normalize it, too.
        /// </summary>
        /// <param name="sequenceItems">List of <see cref="PoxItemBase"/>.</param>
        /// <returns>The return value shows if the normalization is completed or if further normalization is required.
        /// </returns>
        public static bool DoNormalizeParallels(List<PoxItemBase> sequenceItems)
        {
            var done = true;
            for (var n = 0; n < sequenceItems.Count; n++)
            {
                switch (sequenceItems[n])
                {
                    case PoxParallel parItem:
                        // Normalize receives the list and the index so it can splice this
                        // parallel's content in place. A false result anywhere makes the whole
                        // list run through another pass.
                        done &= parItem.Normalize(sequenceItems, n);
                        if (parItem.Branches.Count == 0)
                        {
                            sequenceItems.RemoveAt(n);
                            // Steps back so the item that moved into slot n is examined as well.
                            n--;
                        }

                        break;
                    case PoxBlock blockItem:
                    {
                        for (var m = 0; m < blockItem.RefLocalIds.Length; m++)
                        {
                            // Block inputs are normalized fully on their own, so they never affect
                            // the done flag of this list.
                            NormalizeParallels(blockItem.GetInputSequenceList(m));
                        }

                        break;
                    }
                }
            }

            return done;
        }

        /// <summary>
        /// Resolves the <see cref="PoxOpenBranch"/> contained in <see cref="openBranchMap"/>.
        /// </summary>
        /// <param name="openBranchMap">Map containing the <see cref="PoxOpenBranch"/>es.</param>
        public void ApplyOpenBranches(OpenBranchMap openBranchMap)
        {
            ApplyOpenBranches(Items, openBranchMap);
        }

        private static void ApplyOpenBranches(List<PoxItemBase> sequenceItems, OpenBranchMap openBranchMap)
        {
            for (var n = 0; n < sequenceItems.Count; n++)
            {
                var curItem = sequenceItems[n];

                // GetAndRemove is applied lazily, one id at a time, and FirstOrDefault stops at
                // the first non-empty result. Ids looked up before the match are removed from the
                // map even if they had nothing. Ids after the match stay in the map.
                var branch = GetInputLocalIds(curItem)
                    .Select(openBranchMap.GetAndRemove)
                    .FirstOrDefault(openBranches => openBranches?.Any() == true);

                if (branch == null)
                {
                    continue;
                }

                var seqItems = new List<PoxSequence>();

                // This is a suitable OpenBranch -> begin with the sequence that leads up to it
                // "- - -{2}- - -", begin with "- - -{2}" because it is the longest connection of blocks before 
                // arriving at {2}
                var firstSeq = new PoxSequence();
                // Moves the current item and everything after it into the first branch, keeping
                // their order. For A-B-C with an open branch found at B, this leaves A here and
                // B-C in firstSeq.
                for (var m = sequenceItems.Count - 1; m >= n; m--)
                {
                    var item = sequenceItems[m];
                    firstSeq.Items.Insert(0, item);
                    sequenceItems.RemoveAt(m);
                }

                seqItems.Add(firstSeq);

                seqItems.AddRange(branch);

                // take input sequence from first sequence and attach to newly created parallel
                if (curItem is PoxBlock curBlock)
                {
                    // The block's first input chain is taken out of the block and placed ahead of
                    // the new parallel. For A-B-C where B is a block with input X-Y, the result is
                    // A-X-Y-{[B-C], branch...}.
                    var origInputSeq = curBlock.GetInputSequenceList(0);
                    sequenceItems.AddRange(origInputSeq);
                    origInputSeq.Clear();
                }

                var newPar = new PoxParallel(seqItems.ToArray(), closed: false,
                    intermediateAssignment: false);
                // The parallel is always appended last, because everything from index n onwards
                // was moved into its first branch.
                sequenceItems.Add(newPar);
            }

            // handle OpenBranches in inner sequences
            ApplyOpenBranchesRecursively(sequenceItems, openBranchMap);
        }

        private static void ApplyOpenBranchesRecursively(List<PoxItemBase> sequenceItems, OpenBranchMap openBranchMap)
        {
            for (var n = 0; n < sequenceItems.Count; n++)
            {
                var curItem = sequenceItems.ElementAt(n);
                switch (curItem)
                {
                    case PoxParallel parItem:
                    {
                        foreach (var seq in parItem.Branches)
                        {
                            seq.ApplyOpenBranches(openBranchMap);
                        }

                        break;
                    }
                    case PoxBlock blockItem:
                    {
                        // Look for open branches connected to the inputs of this block
                        var additionalBranches = openBranchMap.GetAndRemove(blockItem.LocalId);

                        var seqsAdded = false;
                        List<PoxItemBase> newSeqItems = null;

                        if (additionalBranches?.Any() == true)
                        {
                            // reconnect input of blockItem to new parallel item
                            newSeqItems = new List<PoxItemBase>();
                            // Input 0 is emptied before the recursion below, so the moved items
                            // are handled as part of the outer sequence instead.
                            var firstSequenceList = blockItem.GetInputSequenceList(0);
                            newSeqItems.AddRange(firstSequenceList);
                            firstSequenceList.Clear();

                            // add new parallel after inputs of blockItem
                            var firstParBranches = new List<PoxSequence>
                            {
                                new PoxSequence()
                            };
                            firstParBranches[0].Items.Insert(0, blockItem);

                            firstParBranches.AddRange(additionalBranches);
                            var firstBlockPar = new PoxParallel(firstParBranches.ToArray(),
                                closed: false, intermediateAssignment: false);

                            newSeqItems.Add(firstBlockPar);
                            seqsAdded = true;
                        }

                        // Runs whether or not the block was wrapped, so open branches inside every
                        // input are resolved too.
                        for (var m = 0; m < blockItem.RefLocalIds.Length; m++)
                        {
                            ApplyOpenBranches(blockItem.GetInputSequenceList(m), openBranchMap);
                        }

                        if (seqsAdded)
                        {
                            // The block is replaced by its former first input chain followed by
                            // the new parallel that contains the block.
                            sequenceItems.RemoveAt(n);
                            sequenceItems.InsertRange(n, newSeqItems);
                            // Steps back so the item that moved into slot n is examined as well.
                            n--;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Visits all <see cref="PoxItemBase"/> in <see cref="Items"/>
        /// and calls <see cref="onItem"/> for them or <see cref="onSequence"/> for in- and output sequences.
        /// </summary>
        /// <param name="onItem"><see cref="Action{T}"/> called for each item.</param>
        /// <param name="onSequence"><see cref="Action{T}"/> passing a list of <see cref="PoxItemBase"/>, called for
        /// all sequences plus the root sequence.</param>
        /// <param name="topLevel">If this is a top level (root) sequence.</param>
        public void VisitRecursively(Action<PoxItemBase> onItem, Action<List<PoxItemBase>, bool> onSequence = null,
            bool topLevel = true)
        {
            onSequence?.Invoke(Items, topLevel);

            // onItem must not add or remove items in this list, because List enumeration throws
            // InvalidOperationException once the list changes. onSequence runs before enumeration
            // starts, so it may change the list it receives.
            foreach (var item in Items)
            {
                onItem?.Invoke(item);
                switch (item)
                {
                    case PoxParallel parItem:
                    {
                        foreach (var seq in parItem.Branches)
                        {
                            seq.VisitRecursively(onItem, onSequence, false);
                        }

                        break;
                    }
                    case PoxBlock blockItem:
                    {
                        for (var n = 0; n < blockItem.RefLocalIds.Length; n++)
                        {
                            // The wrapper shares the block's own input list, so onSequence
                            // receives the list stored in the block, and changes made to it affect
                            // the block.
                            var seq = new PoxSequence(blockItem.GetInputSequenceList(n));
                            // Block inputs keep the caller's topLevel flag, while parallel
                            // branches always pass false. An input chain therefore counts as the
                            // same level as the sequence that holds the block.
                            seq.VisitRecursively(onItem, onSequence, topLevel);
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the <see cref="PoxSpecialOpenBranch"/> contained in <see cref="openBranchMap"/>.
        /// </summary>
        /// <param name="openBranchMap">Map containing the <see cref="PoxSpecialOpenBranch"/>es. </param>
        public void ApplySpecialOpenBranches(OpenBranchMap openBranchMap)
        {
            var sequenceItems = Items;

            // Nothing to resolve when the map reports no connected ids.
            if (!openBranchMap.GetIdsOfItems(out var connectedItemIDs))
            {
                return;
            }

            // Specialize to paths that are generated from 1 PoxSpecialOpenBranch, eg. {& {4}} and {& PRE {2} PRE {3}}
            // where 
            // {4} is {& {2} {3}} and
            // {2} is {& {5}} and
            // {3} is {& {5}}
            // This step is called for {4}, but then recursively resolvs {2} and {3} until all elements have been
            // reached.
            // to merge them into 1 element, merging [\+-] -> {+}

            PoxSequence lastSequence = null;
            foreach (var connectedItemID in connectedItemIDs)
            {
                var affectedItems = ApplySpecialOpenBranches_GetAffectedSequences(sequenceItems,
                    openBranchMap, connectedItemID, lastSequence, out var affectedParallel);
                // Each id builds on the sequence merged for the previous id, so the order of
                // connectedItemIDs affects the result.
                lastSequence = ApplySpecialOpenBranches_ProcessAffectedParallelItems(openBranchMap, connectedItemID,
                    affectedItems, affectedParallel);
            }
        }

        #region ApplySpecialOpenBranches

        /// <param name="sequenceItems"><see cref="List{PoxItemBase}"/> to process.</param>
        /// <param name="openBranchMap"><see cref="OpenBranchMap"/> to use when looking up <see cref="PoxOpenBranch"/>
        /// elements.</param>
        /// <param name="currentOpenBranchID">Current ID to look for and process.</param>
        /// <param name="lastSequence">Result of the last <see cref="PoxSequence"/> that has been processed.</param>
        /// <param name="affectedParallel">Outputs the first <see cref="PoxParallel"/> that is connected to the ID
        /// specified by <see cref="currentOpenBranchID"/>.</param>
        /// <returns>All affected <see cref="PoxSequence"/> and their index in the respective parallel item.</returns>
        private List<Tuple<PoxSequence, int>> ApplySpecialOpenBranches_GetAffectedSequences(
            List<PoxItemBase> sequenceItems, OpenBranchMap openBranchMap, ulong currentOpenBranchID,
            PoxSequence lastSequence, out PoxParallel affectedParallel)
        {
            affectedParallel = null;
            var affectedItemList = new List<Tuple<PoxSequence, int>>();
            foreach (var item in sequenceItems)
            {
                switch (item)
                {
                    // Each qualifying parallel overwrites affectedParallel, so when several
                    // parallels qualify, the last one in the list is the one kept.
                    case PoxParallel parallelItem when !item.Equals(lastSequence):
                    {
                        affectedParallel = parallelItem;
                        for (var n = 0; n < parallelItem.Branches.Count; n++)
                        {
                            var seq = parallelItem.Branches[n];
                            ApplySpecialOpenBranches_ProcessParallelBranchSequence(openBranchMap, seq,
                                currentOpenBranchID, affectedItemList, lastSequence, n);
                        }

                        break;
                    }
                    default:
                        // Items outside a parallel are wrapped in a temporary one-item sequence,
                        // always with branch index 0.
                        ApplySpecialOpenBranches_ProcessParallelBranchSequence(openBranchMap,
                            new PoxSequence(new[] { item }), currentOpenBranchID, affectedItemList, lastSequence, 0);
                        break;
                }
            }

            return affectedItemList;
        }

        /// <summary>
        /// Executes the first part of <see cref="ApplySpecialOpenBranches"/> per parallel branch
        /// sequence: looking for connected <see cref="PoxOpenBranch"/> elements.
        /// </summary>
        /// <param name="openBranchMap"><see cref="OpenBranchMap"/> to use when looking up <see cref="PoxOpenBranch"/>
        /// elements.</param>
        /// <param name="curSeqItem"><see cref="PoxSequence"/> to process.</param>
        /// <param name="currentOpenBranchID">Current ID to look for and process.</param>
        /// <param name="affectedItemList">List of <see cref="PoxSequence"/> where an input is connected with
        /// <see cref="currentOpenBranchID"/>.</param>
        /// <param name="lastSequence">Result of the last <see cref="PoxSequence"/> that has been processed.</param>
        /// <param name="branchIndex">Index of the branch in the branch of the root <see cref="PoxParallel"/>
        /// where this sequence is located if it is located in a parallel and is different from <see cref="curSeqItem"/>
        /// </param>
        [SuppressMessage("Critical Code Smell",
            "S3776:Cognitive Complexity of methods should not be too high",
            Justification =
                "This complex function needs to traverse a complex data structure, and might also call itself recursively. Slpittin it up will not create less complexity.")]
        private void ApplySpecialOpenBranches_ProcessParallelBranchSequence(OpenBranchMap openBranchMap,
            PoxSequence curSeqItem, ulong currentOpenBranchID,
            List<Tuple<PoxSequence, int>> affectedItemList, PoxSequence lastSequence, int branchIndex)
        {
            // Uses value equality, so any sequence with the same items as the one produced in the
            // previous step is treated as already processed.
            if (lastSequence != null && curSeqItem.Equals(lastSequence))
            {
                // this sequence has been processed, start not from the beginning of this sequence, but only with the
                // connected PoxSpecialOpenBranches located in this sequence

                var localIds = new List<Tuple<PoxSequence, int>>();
                // Scans without lastSequence, so this call does not take this branch again.
                ApplySpecialOpenBranches_ProcessParallelBranchSequence(openBranchMap, curSeqItem, currentOpenBranchID,
                    localIds, null, branchIndex);
                // if no connections are located in the already processed parallel item, the whole graph needs
                // to be processed, otherwise local processing is sufficient, but requires this 
                // PoxSpecialOpenBranch to be added to "to be processed"-list
                if (localIds.Count > 0)
                {
                    // important: this item is a PoxOpenBrach element, which cannot be processed locally
                    // so just add this single item and it will be reached later by checking all of its connections
                    // in the other part of the function part of the following recursives for loop
                    var localItem = new Tuple<PoxSequence, int>(curSeqItem, branchIndex);
                    if (!affectedItemList.Contains(localItem))
                    {
                        affectedItemList.Add(localItem);
                    }

                    return;
                }
            }

            // Each entry is a set of local ids, and a null array or a null entry counts as empty.
            var idsets = openBranchMap.GetIdsOfItems(currentOpenBranchID);
            var numIDs = idsets?.Length ?? 0;
            for (var n = 0; n < numIDs; n++)
            {
                foreach (var affectedLocalId in idsets[n] ?? Array.Empty<ulong>()) // loop necessary for openBranches
                {
                    for (var m = 0; m < curSeqItem.Items.Count; m++)
                    {
                        var seqItem = curSeqItem.Items[m];
                        // check all parallel branches and process them
                        if (seqItem is PoxParallel parItem)
                        {
                            foreach (var seq in parItem.Branches)
                            {
                                // Hits inside nested parallels are recorded with the nested
                                // sequence but with the root branch index. Everything found under
                                // one root branch therefore shares that branch's position.
                                ApplySpecialOpenBranches_ProcessParallelBranchSequence(openBranchMap,
                                    seq, currentOpenBranchID, affectedItemList, lastSequence, branchIndex);
                            }

                            continue;
                        }

                        if (seqItem.LocalId == affectedLocalId)
                        {
                            var newAffectedItem = new Tuple<PoxSequence, int>(curSeqItem, branchIndex);
                            // Tuple equality compares both parts through PoxSequence.Equals, so
                            // two different sequence objects with equal items and the same index
                            // count as one entry.
                            if (!affectedItemList.Contains(newAffectedItem))
                            {
                                affectedItemList.Add(newAffectedItem);
                            }
                        }
                    }
                }
            }
        }

        private PoxSequence ApplySpecialOpenBranches_ProcessAffectedParallelItems(OpenBranchMap openBranchMap,
            ulong currentOpenBranchID, List<Tuple<PoxSequence, int>> affectedItems, PoxParallel affectedParallel)
        {
            // Merging needs a parallel to work in, at least two affected branches and open
            // branches still registered for this id. Otherwise nothing changes, and null resets
            // lastSequence for the next id.
            if (affectedParallel == null || affectedItems == null || affectedItems.Count < 2 ||
                !openBranchMap.Contains(currentOpenBranchID))
            {
                return null;
            }

            // remove the items as a collected set and append this result to the PoxParallel processed last
            // example {& [1\+-2\+-3\] {4}} becomes
            // [1\+-2\+-3\] {4}
            // so further processing will add everything necessary to the right branch of a second parallel element

            var insertPosition = int.MaxValue;
            // remove all affected items in reversed order of indices to have the earliest position of all affected items as insert position
            for (var n = affectedItems.Count - 1; n >= 0; n--)
            {
                // Entries were collected in ascending branch order, so removing from the back
                // keeps the earlier indices valid. With affected indices 1 and 3, branch 3 is
                // removed, then branch 1, and the merged result goes in at 1.
                var index = affectedItems[n].Item2;
                affectedParallel.Branches.RemoveAt(index);
                insertPosition = Math.Min(insertPosition, index);
            }

            // [1\+-2\+-3\]
            var affectedBranches = new List<PoxSequence>();
            for (var n = 0; n < affectedItems.Count; n++)
            {
                affectedBranches.Add(affectedItems[n].Item1);
            }

            // The affected sequences become one closed parallel: they join before the open
            // parallel that follows.
            var closedParallel = new PoxParallel(affectedBranches.ToArray(), closed: true, intermediateAssignment: false);

            // create {4}
            // there is no predecessor sequence for {4} (which is an AND and not a PRE), but a sequence needs at least
            // 1 element in its items list, so an empty list has to be created.
            // After the empty sequence other Sequences might be added in the loops below
            var pMin = new PoxSequence[] { new PoxSequence(Enumerable.Empty<PoxItemBase>()) };

            var pAdd = openBranchMap.GetAndRemove(currentOpenBranchID);
            // The open branches for this id are consumed here, so they are not applied a second
            // time.
            var openParallel = new PoxParallel(pMin.Concat(pAdd).ToArray(), closed: false,
                intermediateAssignment: true);

            // [1\+-2\+-3\] {4}
            var mergedSequence = new PoxSequence(new PoxParallel[] { closedParallel, openParallel });
            affectedParallel.Branches.Insert(insertPosition, mergedSequence);

            // Returned as lastSequence, so the next id starts from this merged sequence instead of
            // re-merging it.
            return mergedSequence;
        }

        #endregion

        /// <summary>
        /// Creates the corresponding <see cref="Sequence"/> element.
        /// </summary>
        /// <returns>A <see cref="Sequence"/> instance.</returns>
        public Sequence CreateSequence()
        {
            // Items that produce no element are dropped, and the rest keep their order.
            return new Sequence(Items.Select(item => item.CreateElement()).Where(element => element != null).ToArray());
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Each item gets a leading dash, so items A and B give "-A-B".
            return string.Join("", Items.Select(item => "-" + item));
        }

        private static IEnumerable<ulong> GetInputLocalIds(PoxItemBase item)
        {
            IEnumerable<ulong> getLocalIds()
            {
                switch (item)
                {
                    case null:
                        return Enumerable.Empty<ulong>();

                    case PoxParallel parallel:
                        // For a parallel, the ids come from the first item of each branch,
                        // recursively, and an empty branch contributes nothing.
                        // Par{[A-B],[Par{[C],[D]}]} yields A, C, D.
                        return parallel.Branches.SelectMany(branch =>
                            GetInputLocalIds(branch.Items.FirstOrDefault()));
                }

                return new[] { item.LocalId };
            }

            return getLocalIds();
        }
    }
}
