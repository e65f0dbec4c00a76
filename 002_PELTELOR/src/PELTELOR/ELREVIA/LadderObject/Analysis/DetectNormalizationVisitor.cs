/*
 * Finds the first place in a ladder tree that breaks the normalization rules and stores the
 * identification path of the offending object in NextPathToNormalize. Visit(Sequence) first checks
 * the sequence as a whole. It then hands each element to the visitor service and stops at the
 * first element whose visit recorded a path. Only the sequence, ParallelOpen and ParallelClosed
 * visits can record anything; every other visit returns Stop without effect. The result persists
 * until Init clears it.
 */
using System;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Analysis
{
    sealed class DetectNormalizationVisitor : ILadderVisitor
    {
        /// <summary>
        /// Both dependencies must be non-null. Init leaves a new instance with no path found.
        /// </summary>
        public DetectNormalizationVisitor(IIdentificationModel identificationModel, ILadderVisitorService lvs)
        {
            ExceptionUtil.VerifyNotNull(identificationModel, nameof(identificationModel));
            ExceptionUtil.VerifyNotNull(lvs, nameof(lvs));
            Init();
            _identificationModel = identificationModel;
            _lvs = lvs;
        }

        /// <summary>
        /// Call this before reusing an instance. A stale non-null path would make Visit(Sequence)
        /// return Specific right after its first element.
        /// </summary>
        public void Init()
        {
            NextPathToNormalize = null;
        }

        /// <summary>
        /// Gets the path to the next object need to be normalized wrt to BladiX normalization rules
        /// </summary>
        public ILadderPath NextPathToNormalize { get; private set; }

        /// <summary>
        /// Model and network visits record nothing.
        /// </summary>
        public Traversal Visit(LadderDataModel model)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(Network network)
        {
            return Traversal.Stop;
        }

        /// <summary>
        /// Whole-sequence checks run before any element is visited, so a problem in this sequence
        /// is reported ahead of problems nested inside its elements.
        /// </summary>
        public Traversal Visit(Sequence seq)
        {
            // The 'Any' yield a VLC null warning, but this is not true as we fetch enumerator directly from the array, and this should never return null.
            if (seq.Elements.OfType<ParallelOpen>().Any(po => po.Branches.Length <= 1) ||
                seq.Elements.OfType<ParallelClosed>().Any(pc => pc.Branches.Length <= 1) ||
                Array.Exists(seq.Elements, IsBlockToSequentialize) ||
                Array.Exists(seq.Elements, IsBlockNeedingCoilOutput) ||
                SequenceContainsElementAfterParallelOpen(seq) ||
                NonNetworkSequenceWithLeadingBlock(seq))
            {
                // The recorded object is the sequence itself, not the element that matched.
                SetNextObjectToNormalize(seq);
                return Traversal.Specific;
            }

            // Only the first problem in element order is reported; later elements are not visited
            // once a path is set.
            foreach (var e in seq.Elements)
            {
                _lvs.AcceptVisitor(this, e);
                if (NextPathToNormalize!=null)
                    return Traversal.Specific;
            }

            // No rule matched here or in any element.
            return Traversal.Default;
        }

        public Traversal Visit(Operand operand)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(Contact contact)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(Coil coil)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(Block block)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(StructuredTextBlock structuredTextBlock)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(Jump jump)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(Return ret)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(InVariable inVariable)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(OutVariable outVariable)
        {
            return Traversal.Stop;
        }

        /// <summary>
        /// A split is needed if any branch starts with a ParallelOpen, or if any branch after the
        /// first is empty.
        /// </summary>
        public Traversal Visit(ParallelOpen parallelOpen)
        {
            bool needSplit = false;

            // If any branch begins with a ParallelOpen, we add an empty branch so the
            // start of a branch is never a ParallelOpen
            if (parallelOpen.Branches.Any(branch =>
                       branch.Elements.FirstOrDefault() is ParallelOpen))
            {
                needSplit = true;
            }
            else
            {
#pragma warning disable S3872
                // For example, branches [A], [] give true, while [], [A] give false because the
                // first branch is skipped.
                needSplit = parallelOpen.Branches
                    // Ignore first branch
                    .Skip(1)
                    // In other branches, any empty branch need current to be split as well to avoid
                    // false empty branch at this level, ie.:
                    // ParallelOpen
                    //   0
                    //   -empty-
                    // ParallelClosed
                    // would become
                    // ParallelOpen
                    //   ParallelOpen
                    //     0
                    //     -empty- <<< would remain as empty after empty branch removal as equivalent to unsplit
                    //   ParallelClosed
                    // ParallelClosed
                    .Any(nonFirstBranch =>
                        nonFirstBranch.IsEmpty());
#pragma warning restore S3872
            }

            if (needSplit)
            {
                SetNextObjectToNormalize(parallelOpen);
                return Traversal.Specific;
            }

            return Traversal.Stop;
        }

        /// <summary>
        /// Unlike ParallelOpen, every branch counts here, including the first. A branch holding
        /// exactly one element that is itself a ParallelClosed also triggers a split.
        /// </summary>
        public Traversal Visit(ParallelClosed parallelClosed)
        {
            // Splitting ParallelClose is required if there is one branch empty
            if (parallelClosed.Branches.Any(branch =>
                    branch.Elements.Length == 0 ||
                    (branch.Elements.Length == 1 &&
                     branch.Elements[0] is ParallelClosed)))
            {
                SetNextObjectToNormalize(parallelClosed);
                return Traversal.Specific;
            }

            return Traversal.Stop;
        }

        public Traversal Visit(Input input)
        {
            return Traversal.Stop;
        }

        public Traversal Visit(Output output)
        {
            return Traversal.Stop;
        }

        /// <summary>
        /// The path comes from the identification model and overwrites any earlier result.
        /// </summary>
        void SetNextObjectToNormalize(object obj)
        {
            NextPathToNormalize = _identificationModel.GetPath(obj);
        }

        /// <summary>
        /// Only the first ParallelOpen is considered. [Contact, ParallelOpen, Coil] gives true
        /// because 2 &lt; 3, while [Contact, ParallelOpen] gives false.
        /// </summary>
        bool SequenceContainsElementAfterParallelOpen(Sequence seq)
        {
            var elements = seq.Elements;
            for (int i = 0; i < elements.Length; i++)
            {
                if (elements[i] is ParallelOpen)
                    return i + 1 < elements.Length;
            }

            return false;
        }

        /// <summary>
        /// Applies only to non-empty BlockInput sequences. A leading Block counts only when its
        /// main input sequence is empty, and a block with no main input gives false. A leading
        /// StructuredTextBlock always counts.
        /// </summary>
        bool NonNetworkSequenceWithLeadingBlock(Sequence seq)
        {
            if (seq.GetKind(_identificationModel) == KindOfSequence.BlockInput && !seq.IsEmpty())
            {
                var block = seq.Elements[0] as Block;
                if (block != null)
                {
                    var mainInputIndex = block.GetMainInputIndex();
                    if (!mainInputIndex.HasValue)
                        return false;

                    if (block.Inputs[mainInputIndex.Value].Sequence.IsEmpty())
                        return true;
                }
                else if (seq.Elements[0] is StructuredTextBlock)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True for a Block that reports IsToSequentialize, or for a structured-text block whose
        /// input sequence has any element.
        /// </summary>
        internal static bool IsBlockToSequentialize(ILadderElement element)
        {
            var block = element as Block;
            if (block != null && block.IsToSequentialize())
                return true;

            var stBlock = element as StructuredTextBlock;
            return stBlock != null && stBlock.Input.Sequence.Elements.Any();
        }

        /// <summary>
        /// True only for a block with at least one output but no main output index. A block with no
        /// outputs gives false.
        /// </summary>
        internal static bool IsBlockNeedingCoilOutput(ILadderElement element)
        {
            var block = element as Block;
            if (block != null && block.Outputs.Any())
                return !block.GetMainOutputIndex().HasValue;

            return false;
        }

        readonly IIdentificationModel _identificationModel;
        readonly ILadderVisitorService _lvs;
    }
}
