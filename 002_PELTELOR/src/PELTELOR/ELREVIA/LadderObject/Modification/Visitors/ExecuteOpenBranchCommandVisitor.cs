/*
 * Opens a branch by turning the ParallelClosed that directly holds the source into a ParallelOpen,
 * inside the common sequence chosen by the base class. Every element that followed the closed
 * parallel moves to the end of its first branch, and the other branches are kept as they were.
 * Each resulting branch is recorded for selection. The rewrite runs only when source and target
 * are both Last parts and both lie inside branches of that parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    internal sealed class ExecuteOpenBranchCommandVisitor : ExecuteBranchCommandVisitorBase
    {
        private ParallelOpen _newParallelOpen;

        public ExecuteOpenBranchCommandVisitor(IIdentificationModel identificationModel,
            ILadderPath startOfSelection, ILadderPath targetPath,
            ILadderVisitorService lvs, bool dryRun)
            : base(identificationModel, startOfSelection, targetPath, lvs, dryRun)
        {
        }

        /// <summary>
        /// Example: a common sequence [A, P, C, D], where P is the source's ParallelClosed with
        /// branches b0 and b1, becomes [A, ParallelOpen(b0 + [C, D], b1)]; elements before P stay
        /// in place.
        /// </summary>
        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            var existingElements = new List<ILadderElement>(existingSequence.Elements);
            // IndexOf returns -1 when the source's parent is not a direct element of this
            // sequence. CheckPreconditions rejects that case before GetRange is reached.
            int index = existingElements.IndexOf(_srcParent);
            ParallelClosed parallelToPush = _srcParent as ParallelClosed;

            if (PathsAreAprioriInvalid)
            {
                return null;
            }

            // PathsAreAprioriInvalid also lets Before targets through; opening a branch accepts
            // only Last.
            if (_targetPart != LadderPathPart.Last)
            {
                return null;
            }

            if (!CheckPreconditions(index, parallelToPush))
            {
                return null;
            }

            if (!CheckTargets(parallelToPush))
            {
                return null;
            }

            var collectionBefore = existingElements.GetRange(0, index);
            var collectionAfter = existingElements.GetRange(index + 1, existingElements.Count - (index + 1));

            var m = BuildMergedElements(parallelToPush, collectionAfter);

            return new Sequence(collectionBefore.Concat(m).ToArray());
        }

        /// <summary>
        /// True when the source and the target each lie in, or are, some branch of the parallel;
        /// they may share a branch or sit in different ones.
        /// </summary>
        private Boolean CheckTargets(ParallelClosed pc)
        {
            int indexSource = -1;
            int indexTarget = -1;
            int index = 0;
            foreach (Sequence branch in pc.Branches)
            {
                ILadderPath path = _identificationModel.GetPath(branch);
                if (_sourcePath.IsDescendantOf(path) || _sourcePath.Equals(path))
                {
                    indexSource = index;
                }

                if (_targetPath.IsDescendantOf(path) || _targetPath.Equals(path))
                {
                    indexTarget = index;
                }

                index++;
            }

            if (indexSource < 0 || indexTarget < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a single ParallelOpen with the same branch count as the ParallelClosed, adds
        /// every branch sequence to the selection list and keeps the new parallel for
        /// AffectedParallel.
        /// </summary>
        private ILadderElement[] BuildMergedElements(ParallelClosed pc, List<ILadderElement> listAfter)
        {
            var ret = new List<ILadderElement>();
            var branches = new List<Sequence>();
            for (int i = 0; i < pc.Branches.Length; i++)
            {
                Sequence branchSeq = GetParallelOpenBranchSequence(pc.Branches, i, listAfter);
                branches.Add(branchSeq);
                _ladderItemsToSelect.Add(branchSeq);
            }

            _newParallelOpen = new ParallelOpen(branches.ToArray());
            ret.Add(_newParallelOpen);

            return ret.ToArray();
        }

        private Sequence GetParallelOpenBranchSequence(Sequence[] branches, int indexToGet, List<ILadderElement> elementsInTargetBranch)
        {
            if (indexToGet == 0)
            {
                // the first gets all
                return new Sequence(branches[indexToGet].Elements.Concat(elementsInTargetBranch).ToArray());
            }

            return branches[indexToGet];
        }

        private Boolean CheckPreconditions(Int32 indexInList, ParallelClosed pc)
        {
            if (indexInList < 0 || pc == null)
            {
                return false;
            }

            if (_targetPart != LadderPathPart.Last || _sourcePart != LadderPathPart.Last)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Null until PerformOperation has built the new parallel.
        /// </summary>
        public override ILadderElement AffectedParallel
        {
            get { return _newParallelOpen; }
        }

        /// <summary>
        /// One entry of 0, matching branch 0, the branch that receives the moved elements.
        /// </summary>
        public override Int32[] AffectedIndices
        {
            get { return new Int32[1]; }
        }
    }
}
