/*
 * Turns a set of selected ladder elements into an ordered element array that can stand as one
 * compound. It keeps the elements whose paths lie in the primary network, sorts them by path, and
 * simplifies the inputs of blocks and structured text blocks. It then finds a common ancestor of
 * the sorted paths and runs a CompoundSelectionVisitor from that ancestor's object. If the visitor
 * met no parallels or block-likes, the sorted elements are returned. Otherwise the visitor's
 * components are adapted around a trailing ParallelOpen, normalized, and padded with a closed
 * parallel when only one element remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification.Visitors;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification
{
    [TypeGuid("{C49604C4-4328-4DAF-A708-12732A05A7E3}")]
    public sealed class CompoundSelectionDataService : ICompoundSelectionDataService
    {
        public ILadderElement[] CreateOrderedCompoundElements(ILadderElement[] newElements, IIdentificationModel identModel, string primaryNetworkId)
        {
            ExceptionUtil.VerifyNotNull(primaryNetworkId, nameof(primaryNetworkId));
            ExceptionUtil.VerifyNotNull(identModel, nameof(identModel));
            ExceptionUtil.VerifyNotNull(newElements, nameof(newElements));

            // With zero or one element there is nothing to order, and the same array is returned.
            if (newElements.Length <= 1)
                return newElements;

            // Elements with no path or a path in another network are dropped here. If none remain,
            // an empty array is returned.
            var orderedElements = GetElementsSortedByPath(newElements, identModel, primaryNetworkId, out ILadderPath[] orderedPaths);

            if (orderedElements.Length == 0 || orderedPaths.Length == 0)
                return Array.Empty<ILadderElement>();

            // build the closest common parent
            ILadderPath parent = null;
            // Takes the common ancestor of each consecutive pair of sorted paths and keeps the one
            // CompareTo ranks lowest or equal. For example, with pairs yielding ancestors P1 and
            // then P2 where P2 compares below P1, P2 becomes the parent.
            var previous = orderedPaths.QuickFirst();
            for (int i = 1; i < orderedPaths.Length; i++)
            {
                var current = orderedPaths[i];

                var cmnAncestor = previous.GetCommonAncestor(current);
                previous = current;

                if (parent is null || cmnAncestor.CompareTo(parent) <= 0)
                    parent = cmnAncestor;
            }

            var identVisitor = LadderServices.Visitor;
            var compoundComponentCollector = new CompoundSelectionVisitor(identVisitor, identModel, orderedPaths);
            var parentObj = identModel.GetObject(parent);
            // The parent may resolve to an element or a sequence; an object of any other kind is
            // not visited.
            if (parentObj is ILadderElement ladderElement)
                identVisitor.AcceptVisitor(compoundComponentCollector, ladderElement);
            else if (parentObj is Sequence sequence)
                identVisitor.AcceptVisitor(compoundComponentCollector, sequence);

            if (compoundComponentCollector.VisitedParallels == 0 &&
                compoundComponentCollector.VisitedBlockLikes == 0)
                return orderedElements;

            // Order matters: trailing-parallel adaption runs first, then normalization, then
            // padding of a single-element result.
            return MaybeUpdateResult(GetNormalizedResult(
                MaybeAdaptCompoundResult(
                    compoundComponentCollector.ComponentsToInsert.Select(res => res.Element))));
        }

        /// <summary>
        /// A one-element result gets a ParallelClosed over Sequence.Void appended, giving two
        /// elements. Longer results pass through untouched.
        /// </summary>
        static ILadderElement[] MaybeUpdateResult(ILadderElement[] result)
        {
            if (result.Length == 1)
            {
                var updatedResult = result.Concat(new ParallelClosed[]
                {
                    new ParallelClosed(Sequence.Void)
                });

                result = updatedResult.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Scans from the end. Elements that are not ParallelOpen are pushed into the tail back to
        /// front and cleared from the array. At the first ParallelOpen whose check succeeds, that
        /// parallel is replaced by the rewritten one and everything after it is dropped. For
        /// example, [A, PO, B, C] gives a tail of [C, B] and, on success, [A, PO']. A ParallelOpen
        /// whose check fails stays in place and the scan continues. If no check succeeds, the
        /// original sequence is returned.
        /// </summary>
        static ILadderElement[] MaybeAdaptCompoundResult(IEnumerable<ILadderElement> compoundResult)
        {
            var compoundResultArray = compoundResult.ToArray();
            var tail = new List<ILadderElement>();

            int breakIndex = -1;
            for (int i = compoundResultArray.Length - 1; i >= 0; i--)
            {
                var lookupElement = compoundResultArray[i];
                if (lookupElement is not ParallelOpen lookupParallel)
                {
                    tail.Add(lookupElement);
                    compoundResultArray[i] = null;
                }
                else
                {
                    var testParallels = new ParallelOpen[] { lookupParallel };

                    if (CheckforNeededAdaption(GetNormalizedResult(testParallels),
                        tail,
                        lookupParallel.Branches,
                        out ParallelOpen rewritenParallel))
                    {
                        compoundResultArray[i] = rewritenParallel;
                        breakIndex = i;
                        break;
                    }
                }
            }

            if (breakIndex >= 0)
            {
                var resultList = new List<ILadderElement>();
                for (int i = 0; i <= breakIndex; i++)
                    resultList.Add(compoundResultArray[i]);

                return resultList.ToArray();
            }

            return compoundResult.ToArray();
        }

        static bool CheckforNeededAdaption(ILadderElement[] testForSink,
            List<ILadderElement> tailCollector,
            Sequence[] oldBranches,
            out ParallelOpen rewritenParallel)
        {
            rewritenParallel = null;

            // An empty normalized parallel never needs adaption.
            if (!testForSink.Any()) 
                return false;

            // The possible nested parallel
            ParallelOpen lastNestedPO = null;
            var nestedFrontCollector = new List<ILadderElement>();

            // With one branch, its last ParallelOpen is taken as the nested parallel and every
            // other element is kept in its original order.
            if (oldBranches.Length == 1)
            {
                var oldBranch = oldBranches.QuickFirst();
                for (int i = oldBranch.Elements.Length - 1; i >= 0; i--)
                {
                    var testElem = oldBranch.Elements[i];
                    if (testElem is ParallelOpen nestedPO && lastNestedPO == null)
                        lastNestedPO = nestedPO;
                    else
                        nestedFrontCollector.Add(testElem);
                }

                // Elements were collected back to front, so reversing restores their original
                // order without the nested parallel.
                nestedFrontCollector.Reverse();
            }

            // Adaption goes ahead only when the normalized parallel ends in a sink, or ends in a
            // ParallelOpen whose first branch ends in a sink.
            var lastElement = testForSink.QuickLast();
            if (!lastElement.IsSink())
            {
                if (!(lastElement is ParallelOpen nested && nested.Branches.QuickFirst().Elements.QuickLast().IsSink()))
                    return false;
            }

            rewritenParallel = PerformAdaption(tailCollector, oldBranches, lastNestedPO, nestedFrontCollector);
            return true;
        }

        /// <summary>
        /// Reverses the caller's tail list in place, back to its original order, and uses it as a
        /// new branch. With a nested parallel, the result has a single branch: the front elements
        /// followed by a ParallelOpen of the tail and the nested parallel's first branch, or that
        /// first branch alone when the tail is empty. Without one, a non-empty tail becomes the
        /// first branch ahead of all old branches. For example, tail [B, C] with old branches [X]
        /// and [Y] gives branches [B C], [X], [Y].
        /// </summary>
        private static ParallelOpen PerformAdaption(List<ILadderElement> tailCollector, Sequence[] oldBranches, ParallelOpen lastNestedPO, List<ILadderElement> nestedFrontCollector)
        {
            var newBranches = new List<Sequence>();

            tailCollector.Reverse();
            var newTailBranch = new Sequence(tailCollector.ToArray());

            if (lastNestedPO != null)
            {
                if (!newTailBranch.IsEmpty())
                    nestedFrontCollector.Add(new ParallelOpen(newTailBranch, lastNestedPO.Branches.QuickFirst()));
                else
                    nestedFrontCollector.Add(new ParallelOpen(lastNestedPO.Branches.QuickFirst()));

                var nestedFront = new Sequence(nestedFrontCollector.ToArray());
                newBranches.Add(nestedFront);
            }
            else
            {
                if (!newTailBranch.IsEmpty())
                    newBranches.Add(newTailBranch);

                newBranches.AddRange(oldBranches);
            }

            return new ParallelOpen(newBranches.ToArray());
        }

        /// <summary>
        /// Wraps the elements in a temporary network with null and empty metadata only so the
        /// normalization service can run. Any exception it throws yields the input unchanged.
        /// </summary>
        static ILadderElement[] GetNormalizedResult(ILadderElement[] source)
        {
            var tempNetwork = new Network(null, "", "", "", false, new Sequence(source));
            try
            {
                var resNetwork = LadderServices.Normalization.Normalize(tempNetwork, out bool changed, out var _);
                return resNetwork.Sequence.Elements;
            }
            catch
            {
                return source;
            }
        }

        /// <summary>
        /// Sorts paths with LadderPathComparer and rebuilds the element list. A path that descends
        /// from the last appended element's path is inserted before that element, so nested
        /// elements come ahead of their container. The out paths can outnumber the returned
        /// elements, because paths whose object is not an element are kept in the path array only.
        /// </summary>
        static ILadderElement[] GetElementsSortedByPath(ILadderElement[] newElements,
            IIdentificationModel identModel, 
            string primaryNetworkId,
            out ILadderPath[] orderedPaths)
        {
            var pathList = new List<ILadderPath>();
            foreach (var elem in newElements)
            {
                var lookupPath = identModel.GetPath(elem);
                if (lookupPath is not null && lookupPath.NetworkId == primaryNetworkId)
                    pathList.Add(lookupPath);
            }

            orderedPaths = pathList
                .OrderBy(path => path, LadderPathComparer.Instance)
                .ToArray();

            var result = new List<ILadderElement>();
            foreach (var orderedPath in orderedPaths)
            {
                // Insertions go before the last element, so it stays the most recently appended
                // one.
                var last = result.LastOrDefault();
                ILadderPath lastIdentPath = null;
                if (last != null)
                    lastIdentPath = identModel.GetPath(last);

                var orderedObj = identModel.GetObject(orderedPath);
                if (orderedObj is ILadderElement orderedElem)
                {
                    if (lastIdentPath != null && orderedPath.IsDescendantOf(lastIdentPath))
                        result.Insert(result.IndexOf(last), orderedElem);
                    else
                        result.Add(orderedElem);
                }
            }

            // Each kept element is replaced by its input-simplified form where that differs.
            for (int i = 0; i < result.Count; i++)
                result[i] = MaybeSplitElement(result[i]);

            return result.ToArray();
        }

        /// <summary>
        /// Blocks go to SplitBlock. A structured text block is rebuilt with its simplified input
        /// only when SequenceEqualityComparer finds a difference. Everything else, and any
        /// unchanged block, is returned as the same instance.
        /// </summary>
        internal static ILadderElement MaybeSplitElement(ILadderElement originalElem)
        {
            if (originalElem is Block block)
                return SplitBlock(block);

            if (originalElem is StructuredTextBlock textBlock)
            {
                var simplified = textBlock.Input.GetSimplifiedBlockInputSequence();
                if (!SequenceEqualityComparer.Instance.Equals(textBlock.Input.Sequence, simplified))
                    return new StructuredTextBlock(textBlock.Code, new Input(textBlock.Input.Pin, simplified), textBlock.Output);
            }

            return originalElem;
        }

        /// <summary>
        /// Simplifies every input sequence and builds a new block only if at least one input
        /// differs. The new block keeps the type, instance, call type, outputs, En and Eno. A block
        /// with no inputs is returned as it is.
        /// </summary>
        static ILadderElement SplitBlock(Block block)
        {
            ExceptionUtil.VerifyNotNull(block, nameof(block));

            var simplifiedInputs = new List<Input>();
            if (block.Inputs.Length > 0)
            {
                var changed = false;
                for (int i = 0; i < block.Inputs.Length; i++)
                {
                    var pin = block.Inputs[i].Pin;
                    var simplifiedInputSequence = block.Inputs[i].GetSimplifiedBlockInputSequence();
                    if (!SequenceEqualityComparer.Instance.Equals(block.Inputs[i].Sequence, simplifiedInputSequence))
                        changed = true;
                    
                    simplifiedInputs.Add(new Input(pin, simplifiedInputSequence));
                }

                // Create new block since at least one input may be changed
                if (changed)
                    return new Block(block.BlockType, block.Instance, block.CallType, simplifiedInputs.ToArray(), block.Outputs, block.En, block.Eno);
            }

            return block;
        }
    }
}
