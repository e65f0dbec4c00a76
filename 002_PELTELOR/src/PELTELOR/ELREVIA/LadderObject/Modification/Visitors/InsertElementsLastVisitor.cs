/*
 * Appends a given sequence of elements at the end of a target. When the model itself is matched,
 * the elements become a new last network; when a sequence is matched, they go after its last
 * element. Unlike the insert-before visitor, ShouldPerformOperation matches the target path
 * itself, not its parent. A single block or structured text block goes through SplitBlock or
 * SplitStructuredTextBlock, with the existing elements and their length as the position; other
 * appends simply concatenate. Results that fail IsValid become null, and all other overloads
 * return null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    internal sealed class InsertElementsLastVisitor : ModificationVisitorBase
    {
        /// <summary>
        /// Elements to append; never null once the constructor has run.
        /// </summary>
        private readonly Sequence _newSequence;
        private readonly bool _appendBlock;
        private readonly bool _appendBlockST;

        public InsertElementsLastVisitor(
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
            // Set only when not multi-selecting and the first new element is a Block; the next
            // flag is the StructuredTextBlock counterpart.
            _appendBlock = !multiSelection && _newSequence.Elements.FirstOrDefault() is Block;
            _appendBlockST = !multiSelection && _newSequence.Elements.FirstOrDefault() is StructuredTextBlock;
        }

        /// <summary>
        /// Unlike the insert-before visitor, no element kinds are rejected here; only what the
        /// target path resolves to matters.
        /// </summary>
        protected override bool CheckBeforeTraversal()
        {
            // Accept paths targeting a sequence, which includes the empty network.
            return TargetSequence != null || _targetPath.NetworkId == string.Empty;
        }

        protected override bool ShouldPerformOperation(ILadderPath path, object obj)
        {
            // Exact match on the target path, so the object rebuilt is the target itself, not its
            // container.
            return path.Equals(_targetPath);
        }

        protected override LadderDataModel PerformOperation(LadderDataModel existingModel)
        {
            // Builds one new network from the new elements and places it after all existing
            // networks, whose order stays unchanged.
            Network newNetwork;
            Sequence lineElements;
            if (_appendBlock)
            {
                // For a single block, the split starts from an empty element list with index -1.
                // The network's other constructor arguments are null or false.
                lineElements = SplitBlock(_newSequence, new List<ILadderElement>(), -1);
                newNetwork = new Network(null, null, null, null, false, lineElements);
            }
            else if (_appendBlockST)
            {
                lineElements = SplitStructuredTextBlock(_newSequence, new List<ILadderElement>(), -1);
                newNetwork = new Network(null, null, null, null, false, lineElements);
            }
            else
            {
                newNetwork = new Network(null, null, null, null, false, _newSequence);
            }

            // Concat keeps the existing networks in place and yields a new array, so the existing
            // model is not modified.
            return new LadderDataModel(existingModel.Networks.Concat(new[] { newNetwork }).ToArray());
        }

        [ExcludeFromCodeCoverage]
        protected override Network PerformOperation(Network existingNetwork)
        {
            return null;
        }

        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            Sequence newSequence;
            if (_appendBlock)
            {
                // Passing the existing elements, with their length as the index, puts the split
                // block after the last existing element.
                newSequence = SplitBlock(_newSequence, existingSequence.Elements, existingSequence.Elements.Length);
            }
            else if (_appendBlockST)
            {
                newSequence = SplitStructuredTextBlock(_newSequence, existingSequence.Elements, existingSequence.Elements.Length);
            }
            else
            {
                // Plain append: [A, B] with new [X, Y] gives [A, B, X, Y].
                newSequence = new Sequence(existingSequence.Elements.Concat(_newSequence.Elements).ToArray());
            }
            // Validity is checked after every kind of append, split or not.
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
