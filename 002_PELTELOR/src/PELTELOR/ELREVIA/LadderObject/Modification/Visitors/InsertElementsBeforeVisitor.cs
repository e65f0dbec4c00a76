/*
 * Inserts a given sequence of elements in front of a target. The elements become either a new
 * network placed before the target network or part of the target element's sequence, ahead of that
 * element. The constructor validates the input and notes whether a single block or structured text
 * block is being inserted. CheckBeforeTraversal rejects targets that cannot take elements in front
 * of them, ShouldPerformOperation picks the model or the element's parent path, and the matching
 * PerformOperation builds the result. Block inserts go through SplitBlock or
 * SplitStructuredTextBlock, other inserts copy the elements in directly, and an invalid resulting
 * sequence is discarded as null.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    internal sealed class InsertElementsBeforeVisitor : ModificationVisitorBase
    {
        /// <summary>
        /// Elements to insert; never null once the constructor has run.
        /// </summary>
        private readonly Sequence _newSequence;
        /// <summary>
        /// True only for a single selection whose first element is a Block; the next flag makes the
        /// same test for StructuredTextBlock.
        /// </summary>
        private readonly bool _insertBlock;
        private readonly bool _insertBlockST;
        /// <summary>
        /// Path of the object holding the target element; null when the target is not an element,
        /// for example a network.
        /// </summary>
        private readonly ILadderPath _targetSequencePath;

        public InsertElementsBeforeVisitor(
            IIdentificationModel identificationModel,
            ILadderPath targetPath,
            Sequence newSequence,
            ILadderVisitorService lvs,
            bool dryRun,
            bool multiSelection)
            : base(identificationModel, targetPath, lvs, dryRun)
        {
            newSequence.VerifyNotNull("newSequence");

            _newSequence = newSequence;
            // With multiSelection set, a block is inserted as an ordinary element and never goes
            // through SplitBlock.
            _insertBlock = !multiSelection && _newSequence.Elements.FirstOrDefault() is Block;
            _insertBlockST = !multiSelection && _newSequence.Elements.FirstOrDefault() is StructuredTextBlock;
            _targetSequencePath = TargetElement != null ? _targetPath.GetParent() : null;
        }

        protected override bool CheckBeforeTraversal()
        {
            if (TargetElement != null)
            {
                // Elements for which IsSourceOnlyElement holds, and blocks of either kind, cannot
                // have elements placed in front of them, so the insert stops before traversal.
                if (IsSourceOnlyElement(TargetElement))
                {
                    return false;
                }

                if (TargetElement is Block || TargetElement is StructuredTextBlock)
                {
                    return false;
                }

                return true;
            }

            // if a network is selected in the tree view, insert the elements into the current sequence
            return TargetNetwork != null;
        }

        protected override bool ShouldPerformOperation(ILadderPath path, object obj)
        {
            // If a network is selected in the tree view, map the sequence of the expression in it.
            // Otherwise, map the sequence containing the element.
            if (TargetNetwork != null)
            {
                // Matching on the object's type rather than its path selects the model, so the new
                // network is built at model level.
                return obj is LadderDataModel;
            }
            
            // Reaching here needs a target element, because CheckBeforeTraversal accepted the path
            // only with an element or a network.
            Debug.Assert(_targetSequencePath != null);
            return path.Equals(_targetSequencePath);
        }

        protected override LadderDataModel PerformOperation(LadderDataModel existingModel)
        {
            Debug.Assert(TargetNetwork != null);

            // Copies the network list so the new network can be inserted at the target network's
            // index, which moves the target one place later.
            var networks = new List<Network>(existingModel.Networks);
            var index = networks.IndexOf(TargetNetwork);
            Debug.Assert(index >= 0);
            Network newNetwork;
            Sequence lineElements;
            if (_insertBlock)
            {
                // A block insert starts from an empty element list with index -1. The network's
                // other constructor arguments are null or false.
                lineElements = SplitBlock(_newSequence, new List<ILadderElement>(), -1);
                newNetwork = new Network(null, null, null, null, false, lineElements);
            }
            else if (_insertBlockST)
            {
                lineElements = SplitStructuredTextBlock(_newSequence, new List<ILadderElement>(), -1);
                newNetwork = new Network(null, null, null, null, false, lineElements);
            }
            else
            {
                newNetwork = new Network(null, null, null, null, false, _newSequence);
            }

            networks.Insert(index, newNetwork);
            return new LadderDataModel(networks.ToArray());
        }

        [ExcludeFromCodeCoverage]
        protected override Network PerformOperation(Network existingNetwork)
        {
            return null;
        }

        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            var elements = new List<ILadderElement>(existingSequence.Elements);
            // The target's index is where the new elements go, and inserting there pushes the
            // target right: [A, B, C] with target B and new [X] gives [A, X, B, C].
            var index = elements.IndexOf(TargetElement);
            Debug.Assert(index >= 0);
            Sequence newSequence;
            if (_insertBlock)
            {
                newSequence = SplitBlock(_newSequence, elements, index);
            }
            else if (_insertBlockST)
            {
                newSequence = SplitStructuredTextBlock(_newSequence, elements, index);
            }
            else
            {
                elements.InsertRange(index, _newSequence.Elements);
                newSequence = new Sequence(elements.ToArray());
            }
            // Validity is checked for split and plain inserts alike.
            if (!newSequence.IsValid())
            {
                // If the sequence is invalid, discard it.
                newSequence = null;
            }
            return newSequence;
        }

        /// <summary>
        /// This and every remaining overload build nothing and return null.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Contact existingContact)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Coil existingCoil)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Block existingBlock)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(StructuredTextBlock existingStructuredTextBlock)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Jump existingJump)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(Return existingReturn)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(InVariable existingInVariable)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(OutVariable existingOutVariable)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(ParallelOpen existingParallelOpen)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(ParallelClosed existingParallelClosed)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Operand PerformOperation(Operand existingOperand)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Input PerformOperation(Input existingInput)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Output PerformOperation(Output existingOutput)
        {
            return null;
        }
    }
}
