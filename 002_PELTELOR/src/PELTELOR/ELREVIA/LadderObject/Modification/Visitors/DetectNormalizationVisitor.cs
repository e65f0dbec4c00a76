/*
 * Searches a ladder model for the first object that has to be normalized and records its path in
 * NextPathToNormalize, which stays null if nothing is found. Each sequence is first checked as a
 * whole. If it passes, its elements are handed one by one to the ladder visitor service with this
 * same visitor, so nested structures are searched depth first and the search halts as soon as the
 * property is set. ParallelOpen and ParallelClosed check their own branch shapes, and the other
 * callbacks only let the walk continue.
 */
using System;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    /// <summary>
    /// A ladder visitor to detect the first object that needs to be normalized.
    /// </summary>
    internal sealed class DetectNormalizationVisitor : ILadderVisitor
    {
        #region Private fields

        /// <summary>
        /// The identification model of the visitor.
        /// </summary>
        private readonly IIdentificationModel _identificationModel;

        /// <summary>
        /// The ladder visitor service.
        /// </summary>
        private readonly ILadderVisitorService _lvs;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor of the class DetectNormalizationVisitor.
        /// </summary>
        /// <param name="identificationModel">The identification model.</param>
        /// <param name="lvs">The ladder visitor service.</param>
        public DetectNormalizationVisitor(IIdentificationModel identificationModel, ILadderVisitorService lvs)
        {
            ExceptionUtil.VerifyNotNull(identificationModel, "identificationModel");
            ExceptionUtil.VerifyNotNull(lvs, "lvs");

            this._identificationModel = identificationModel;
            this._lvs = lvs;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The path the found object.
        /// </summary>
        public ILadderPath NextPathToNormalize { get; private set; }

        #endregion

        #region ILadderVisitor Interface

        /// <summary>
        /// Objects of these kinds have nothing to normalize by themselves, so Default only lets the
        /// traversal go on.
        /// </summary>
        public Traversal Visit(LadderDataModel model)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Network network)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Sequence seq)
        {
            // A sequence needs normalizing if any of these holds: a parallel open or close with at
            // most one branch, an element that needs sequentialization, a block with outputs but
            // no main output, a simple element directly after a parallel open, or a block-input
            // sequence led by a block with an empty main input or by a structured-text block. The
            // || chain stops at the first true check.
            var normalize =
                seq.Elements.OfType<ParallelOpen>().Any(po => po.Branches.Length <= 1) ||
                seq.Elements.OfType<ParallelClosed>().Any(pc => pc.Branches.Length <= 1) ||
                Array.Exists(seq.Elements, DetectNormalizationVisitor.NeedsSequentialization) ||
                Array.Exists(seq.Elements, DetectNormalizationVisitor.HasOutputsWithoutMainOutput) ||
                this.SequenceContainsSimpleElementAfterParallelOpen(seq) ||
                this.NonNetworkSequenceWithLeadingBlock(seq);
            if (normalize)
            {
                SetNextObjectToNormalize(seq);
                return Traversal.Stop;
            }

            // This loop is only reached when the sequence itself passed; each element is visited
            // through the service with this visitor, which may set the path in a nested call.
            foreach (var element in seq.Elements)
            {
                this._lvs.AcceptVisitor(this, element);
                // The return value of AcceptVisitor is not used. The property being set is what
                // signals a match deeper down, and returning at once keeps the first match.
                if (this.NextPathToNormalize != null)
                {
                    return Traversal.Stop;
                }
            }

            // Specific keeps the outer traversal from walking these elements a second time, since the
            // loop above already visited them.
            return Traversal.Specific;
        }

        public Traversal Visit(Operand operand)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Contact contact)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Coil coil)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Block block)
        {
            return Traversal.Default;
        }

        public Traversal Visit(StructuredTextBlock structuredTextBlock)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Jump jump)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Return ret)
        {
            return Traversal.Default;
        }

        public Traversal Visit(InVariable inVariable)
        {
            return Traversal.Default;
        }

        public Traversal Visit(OutVariable outVariable)
        {
            return Traversal.Default;
        }

        public Traversal Visit(ParallelOpen parallelOpen)
        {
            var normalize = false;
            // A parallel open needs normalizing when any branch starts with another parallel open,
            // or when any branch other than the first is empty. For example, branches [empty,
            // Contact] pass because only the first may be empty, while [Contact, empty] is
            // reported.
            if (parallelOpen.Branches.Any(branch => branch.Elements.FirstOrDefault() is ParallelOpen))
            {
                normalize = true;
            }
            else
            {
                normalize = parallelOpen.Branches.Skip(1).Any(nonFirstBranch => nonFirstBranch.IsEmpty());
            }

            if (!normalize)
            {
                return Traversal.Default;
            }

            SetNextObjectToNormalize(parallelOpen);
            return Traversal.Stop;
        }

        public Traversal Visit(ParallelClosed parallelClosed)
        {
            // A parallel close is reported when any branch is empty or holds nothing but another
            // ParallelClosed; a branch [Contact, ParallelClosed] does not count.
            if (!parallelClosed.Branches.Any(branch => branch.Elements.Length == 0 || (branch.Elements.Length == 1 && branch.Elements[0] is ParallelClosed)))
            {
                return Traversal.Default;
            }

            SetNextObjectToNormalize(parallelClosed);
            return Traversal.Stop;
        }

        public Traversal Visit(Input input)
        {
            return Traversal.Default;
        }

        public Traversal Visit(Output output)
        {
            return Traversal.Default;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Sets the next object to normalize.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void SetNextObjectToNormalize(object obj)
        {
            // This is called with a Sequence, ParallelOpen or ParallelClosed, and the
            // identification model turns it into a path the caller can use after the walk.
            this.NextPathToNormalize = this._identificationModel.GetPath(obj);
        }

        /// <summary>
        /// Checks wether the passed sequence does contain a simple element after a parallel open.
        /// </summary>
        /// <param name="seq">The sequence to check.</param>
        /// <returns>True, if the sequence does contain a simple element after a parallel open.</returns>
        private bool SequenceContainsSimpleElementAfterParallelOpen(Sequence seq)
        {
            var elems = seq.Elements;
            for (var i = 0; i < elems.Length; i++)
            {
                var currentElem = elems[i];
                var parallelOpen = currentElem as ParallelOpen;
                // Only the element right after each parallel open is examined. A simple element
                // gives true, and so does a following parallel open when this one has no branches
                // or an empty first branch.
                if (parallelOpen != null)
                {
                    if (i + 1 >= elems.Length)
                    {
                        return false;
                    }

                    var nextElem = elems[i + 1];
                    if (IsSimpleElement(nextElem) || (nextElem is ParallelOpen && CanBeConsideredSimple(parallelOpen)))
                    {
                        return true;
                    }

                    // A block or structured-text block directly after a parallel open settles the
                    // answer for the whole sequence, and later parallel opens are not examined.
                    // The answer is true only when its inputs are filled, as in the
                    // sequentialization check.
                    var block = nextElem as Block;
                    if (block != null)
                    {
                        return block.Inputs.Any() && !block.HasEmptyInput();
                    }

                    var st = nextElem as StructuredTextBlock;
                    if (st != null)
                    {
                        return !st.Input.IsEmpty();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks wether the passed block is a non-network sequence with a leading block
        /// if it's input is already sequentalized.
        /// </summary>
        /// <param name="seq">The sequence to check.</param>
        /// <returns>True, if the sequence is a non-network sequence with a leading block.</returns>
        private bool NonNetworkSequenceWithLeadingBlock(Sequence seq)
        {
            // The check applies only to non-empty sequences whose kind is BlockInput, so no other
            // kind of sequence is ever reported by it.
            if (seq.GetKind(this._identificationModel) != KindOfSequence.BlockInput || seq.IsEmpty())
            {
                return false;
            }

            var firstAsBlock = seq.Elements[0] as Block;
            if (firstAsBlock != null)
            {
                // A leading block without a main input has nothing to compare, so the check yields
                // false.
                var mainInputIndex = firstAsBlock.GetMainInputIndex();
                if (!mainInputIndex.HasValue)
                {
                    return false;
                }

                var mainInputIndexInt = mainInputIndex.Value;
                // The main input index is used directly as a position in Inputs. The result is
                // true when that input's sequence is empty, for example main index 0 with nothing
                // wired to Inputs[0].
                var firstInput = firstAsBlock.Inputs[mainInputIndexInt];
                if (firstInput.Sequence.IsEmpty())
                {
                    return true;
                }
            }
            else if (seq.Elements[0] is StructuredTextBlock)
            {
                // A leading structured-text block is always reported, whatever its input holds.
                return true;
            }

            return false;
        }

        private bool IsSimpleElement(ILadderElement element)
        {
            // Only these six element kinds count as simple; blocks, structured-text blocks,
            // parallels, operands, inputs and outputs do not.
            return element is Contact ||
                   element is Coil ||
                   element is InVariable ||
                   element is OutVariable ||
                   element is Jump ||
                   element is Return;
        }

        private bool CanBeConsideredSimple(ParallelOpen po)
        {
            // The branch count is tested first, so the first branch is only read when one exists.
            return po.Branches.Length == 0 || (po.Branches.QuickFirst().IsEmpty());
        }

        private bool SequenceContainsComplexElementInFirstBranchOfParallelOpen(Sequence seq)
        {
            foreach (var element in seq.Elements)
            {
                var po = element as ParallelOpen;
                if (po != null)
                {
                    var firstBranch = po.Branches.QuickFirst();
                    if (firstBranch.Elements.OfType<Block>().Any() ||
                        firstBranch.Elements.OfType<StructuredTextBlock>().Any() ||
                        firstBranch.Elements.OfType<ParallelClosed>().Any())
                    {
                        return true;
                    }

                    if (firstBranch.Elements.Any() && firstBranch.Elements[0] is ParallelOpen)
                    {
                        if (firstBranch.Elements.Skip(1).OfType<ParallelOpen>().Any())
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion

        internal static bool NeedsSequentialization(ILadderElement element)
        {
            // This serves as an Array.Exists predicate in Visit(Sequence). A block counts when
            // IsToSequentialize says so; any other element counts only if it is a structured-text
            // block whose input sequence has at least one element.
            var block = element as Block;
            if (block == null || !block.IsToSequentialize())
            {
                var structuredText = element as StructuredTextBlock;
                return structuredText != null && structuredText.Input.Sequence.Elements.Any();
            }

            return true;
        }

        internal static bool HasOutputsWithoutMainOutput(ILadderElement element)
        {
            // The result is true only for a block that has at least one output but no main output
            // index; every other element yields false.
            var block = element as Block;
            return block != null && block.Outputs.Any() && !block.GetMainOutputIndex().HasValue;
        }
    }
}
