/*
 * Checks whether a branch can be closed between a source and a target spot in a ladder sequence
 * and, if so, hands the rewrite to BranchCloser. PerformOperation calls TryGetParallelOpenForPath
 * for each path and lets DetermineRelevantParallelOpen choose between the two results.
 * GetBranchIndex then finds which branch of that ParallelOpen holds each spot. The two indices are
 * ordered into upper and lower and passed, with the source and target objects, in a
 * CloseParallelContext. The new ParallelClosed and affected indices are kept in fields, which
 * AffectedParallel and AffectedIndices return once PerformOperation has run.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    /// <summary>
    ///     This class checks the validity of close a Branch and in the validated case creates the new
    ///     resulting Object.
    /// </summary>
    internal sealed class ExecuteCloseBranchCommandVisitor : ExecuteBranchCommandVisitorBase
    {
        /// <summary>
        /// Set only when PerformOperation reaches BranchCloser; after any early return it stays
        /// null, and so does AffectedParallel.
        /// </summary>
        private ParallelClosed _newParallelClosed;

        /// <summary>
        /// Taken from BranchCloser after Perform; null until PerformOperation gets that far.
        /// </summary>
        private int[] affectedIndices;

        // C tor
        /// <summary>
        ///     Constructor for ExecuteCloseBranchCommandVisitor.
        /// </summary>
        /// <param name="identificationModel">Reference to the <see cref="LadderDataModel" /> .</param>
        /// <param name="startOfSelection">The start of a Selection or the targeted Spot.</param>
        /// <param name="targetPath">The targeted path.</param>
        /// <param name="lvs">
        ///     This parameter represents the correct <see cref="AbstractLadderVisitorService" /> containing all
        ///     necessary objects for the visiting process.
        /// </param>
        /// <param name="dryRun">A flag indicating whether this should be a dry run.</param>
        public ExecuteCloseBranchCommandVisitor(IIdentificationModel identificationModel, ILadderPath startOfSelection,
            ILadderPath targetPath, ILadderVisitorService lvs, bool dryRun)
            : base(identificationModel, startOfSelection, targetPath, lvs, dryRun)
        {
        }

        #region BaseFunctions
        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            // Both flags are base-class state; either one ends the operation before any path
            // lookup.
            if (PathsAreAprioriInvalid)
            {
                return null;
            }

            if (_bOperationImpossible)
            {
                return null;
            }

            //Check if anything to close in the end
            ParallelOpen correctParallelOpen = DetermineRelevantParallelOpen();

            // GetBranchIndex returns -1 for a null ParallelOpen, so calling it before the null
            // check below does no harm.
            int sourceBranch = GetBranchIndex(correctParallelOpen, _sourcePath);
            int targetBranch = GetBranchIndex(correctParallelOpen, _targetPath);

            if (correctParallelOpen == null)
            {
                return null;
            }

            // With both spots in the same branch there is nothing to close between them.
            if (sourceBranch == targetBranch)
            {
                return null;
            }

            int upperBranch, lowerBranch;
            // Example: a source in branch 2 and a target in branch 0 give upper 0 and lower 2, so
            // the order in which the two spots were picked does not matter.
            if (sourceBranch < targetBranch)
            {
                upperBranch = sourceBranch;
                lowerBranch = targetBranch;
            }
            else
            {
                upperBranch = targetBranch;
                lowerBranch = sourceBranch;
            }

            // Create the context to pass to the method
            CloseParallelContext context = new CloseParallelContext
            {
                ParallelOpen = correctParallelOpen,
                SourceObject = SourceObject,
                TargetObject = TargetObject,
                UpperBranch = upperBranch,
                LowerBranch = lowerBranch,
                IdentificationModel = _identificationModel
            };

            BranchCloser generalBranchCloser = new BranchCloser(_lvs, context);
            Sequence newSequence = generalBranchCloser.Perform(existingSequence);
            _newParallelClosed = generalBranchCloser.NewParallelClosed;
            affectedIndices = generalBranchCloser.AffectedIndices;
            return newSequence;
        }
        /// <summary>
        /// Chooses the ParallelOpen to close, or returns null when the two spots cannot be joined.
        /// Equal lookups, including both null, are returned as they are, and a single non-null
        /// lookup wins. If they differ, the common ancestor of their two paths decides. Under a
        /// Sequence, the ParallelOpen whose path sorts first is chosen. Under a ParallelOpen, that
        /// ancestor is chosen only if each spot inside a nested ParallelOpen gets branch index 0
        /// there. Any other ancestor yields null.
        /// </summary>
        private ParallelOpen DetermineRelevantParallelOpen()
        {
            // get the Parallel Open or null if it does not exists
            ParallelOpen existingParallelOpenSource = TryGetParallelOpenForPath(_sourcePath);
            ParallelOpen existingParallelOpenTarget = TryGetParallelOpenForPath(_targetPath);

            // return the correct Parallel Open
            ParallelOpen returnee = null;

            if (existingParallelOpenSource == existingParallelOpenTarget)
            {
                return existingParallelOpenSource;
            }
            if (existingParallelOpenSource != null && existingParallelOpenTarget == null)
            {
                // only source return source
                return existingParallelOpenSource;
            }
            if (existingParallelOpenSource == null && existingParallelOpenTarget != null)
            {
                // only target return target
                return existingParallelOpenTarget;
            }
            else
            {

                ILadderPath sourceParallelOpenPath = this._identificationModel.GetPath(existingParallelOpenSource);
                ILadderPath targetParallelOpenPath = this._identificationModel.GetPath(existingParallelOpenTarget);

                ILadderPath common = targetParallelOpenPath.GetCommonAncestor(sourceParallelOpenPath);


                var commonObj = this._identificationModel.GetObject(common);
                // Two ParallelOpens side by side in one Sequence: the one whose path compares
                // lower is returned.
                if (commonObj is Sequence)
                {
                    var parallelOpenSourcePath = this._identificationModel.GetPath(existingParallelOpenSource);
                    var parallelOpenTargetPath = this._identificationModel.GetPath(existingParallelOpenTarget);
                    bool isSourceParallelOpenCloser = parallelOpenSourcePath.CompareTo(parallelOpenTargetPath) < 0;
                    return isSourceParallelOpenCloser ? existingParallelOpenSource : existingParallelOpenTarget;
                }
                else if (commonObj is ParallelOpen existingParallelOpenCommon)
                {
                    returnee = existingParallelOpenCommon;
                    // The target's ParallelOpen encloses the source's, so the source must get
                    // index 0 in its own ParallelOpen; any higher branch rules the close out.
                    if (existingParallelOpenCommon == existingParallelOpenTarget)
                    {

                        int sourceParallelBranch = GetBranchIndex(existingParallelOpenSource, _sourcePath);
                        if (sourceParallelBranch > 0)
                        {
                            returnee = null;
                        }
                    }
                    else if(existingParallelOpenCommon == existingParallelOpenSource)
                    {
                        int targetParallelBranch = GetBranchIndex(existingParallelOpenTarget, _targetPath);
                        if (targetParallelBranch > 0)
                        {
                            returnee = null;
                        }
                    }
                    else //none equal since empty paralle lopen
                    {
                        // Neither nested ParallelOpen is the common ancestor, so both spots must
                        // get index 0 in their own ParallelOpen.
                        int sourceParallelBranch = GetBranchIndex(existingParallelOpenSource, _sourcePath);
                        int targetParallelBranch = GetBranchIndex(existingParallelOpenTarget, _targetPath);
                        if (sourceParallelBranch > 0 || targetParallelBranch > 0)
                        {
                            returnee = null;
                        }
                    }
                    
                }
            }
            return returnee;
        }

        /// <summary>
        /// Finds the ParallelOpen that a path belongs to. A ParallelOpen at the path is returned
        /// directly. For a non-empty Sequence whose last element is a ParallelOpen, that element is
        /// returned. For an empty Sequence inside an Input, the method returns the element just
        /// before the Input's parent, or null if that element is not a ParallelOpen. Every other
        /// case falls through to the parent of the path, which gives null unless the parent is a
        /// ParallelOpen.
        /// </summary>
        private ParallelOpen TryGetParallelOpenForPath(ILadderPath path)
        {
            var obj = this._identificationModel.GetObject(path);

            if (obj is ParallelOpen directParallelOpen)
            {
                return directParallelOpen;
            }

            if (obj is Sequence sequence)
            {
                if (sequence.Elements.Any())
                {
                    // Case 1
                    ParallelOpen lastParallelOpen = sequence.Elements.QuickLast() as ParallelOpen;
                    if (lastParallelOpen != null)
                    {
                        return lastParallelOpen;
                    }

                }
                else
                {
                    // Case 2
                    ILadderPath paraOpenPathCand1 = path.GetParent();
                    var obj1 = this._identificationModel.GetObject(paraOpenPathCand1);
                    if (obj1 is Input)
                    {
                        // Goes up from the Input to its parent, then to the sibling just before
                        // that parent.
                        ILadderPath paraOpenPathCand2 = paraOpenPathCand1.GetParent().GetPrevious();
                        return this._identificationModel.GetObject(paraOpenPathCand2) as ParallelOpen;

                    }
                }
            }

            return this._identificationModel.GetObject(path.GetParent()) as ParallelOpen;
        }

        /// <summary>
        /// Returns the first branch of po whose path equals path or is an ancestor of it. It
        /// returns -1 for a null po and 0 when no branch matches, so a spot outside every branch
        /// counts as branch 0. Example: with branches at po/0 and po/1, a path below po/1 gives 1.
        /// </summary>
        private int GetBranchIndex(ParallelOpen po, ILadderPath path)
        {
            if (po == null) { return -1; }
            ILadderPath parallelOpenPath = this._identificationModel.GetPath(po);
            for (ushort index = 0; index < po.Branches.Length; index++)
            {
                ILadderPath branchPath = parallelOpenPath.Descend(new ushort[] { index });
                if (path.Equals(branchPath) || path.IsDescendantOf(branchPath))
                {
                    return index;
                }
            }
            // if nothing was found i.e. Splitline was selected
            return 0;
        }

        /// <summary>
        /// Null unless PerformOperation finished through BranchCloser.
        /// </summary>
        public override ILadderElement AffectedParallel
        {
            get
            {
                return _newParallelClosed;
            }
        }
        public override int[] AffectedIndices
        {
            get
            {
                return affectedIndices;
            }
        }
        #endregion BaseFunctions
    }
    
    /// <summary>
    /// Context object to pass all necessary information to CloseBranch methode
    /// </summary>
    public sealed class CloseParallelContext
    {
        /// <summary>
        /// Parallelopen that is existing
        /// </summary>
        public ParallelOpen ParallelOpen { get; set; }
        /// <summary>
        /// Sourceobject clicked in the model
        /// </summary>
        public object SourceObject { get; set; }
        /// <summary>
        /// Targetobject clicked in the Model
        /// </summary>
        public object TargetObject { get; set; }
        /// <summary>
        /// All information about the model
        /// </summary>
        public IIdentificationModel IdentificationModel { get; set; }
        /// <summary>
        /// Index of the Upper Branch
        /// </summary>
        public int UpperBranch { get; set; }
        /// <summary>
        /// Index of the Lower Branch
        /// </summary>
        public int LowerBranch { get; set; }
    }
}
