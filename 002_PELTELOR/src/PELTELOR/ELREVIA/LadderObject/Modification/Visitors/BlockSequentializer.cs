/*
 * Flattens the ladder sequence at one target path: the elements feeding the main input of each
 * block, and the input of each structured-text block, are lifted out and placed in front of that
 * block in the same sequence. The base visitor uses ShouldPerformOperation to pick the sequence at
 * the target path, then calls the Sequence overload of PerformOperation, which builds the new
 * element list. Each rebuilt input, emptied inner sequence, block and the outer sequence is
 * recorded in ReplacedObjects as a pair of old object and replacement. The Map overloads add the
 * same kind of pair for parallel branches and sequences, and the overloads for the other element
 * kinds return null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    internal sealed class BlockSequentializer : ModificationVisitorBase
    {
        public BlockSequentializer(IIdentificationModel identificationModel, ILadderPath targetPath, ILadderVisitorService lvs, bool dryRun) : base(identificationModel, targetPath, lvs, dryRun) { }

        protected override bool CheckBeforeTraversal()
        {
            // No precondition is checked; the traversal is always allowed to proceed.
            return true;
        }

        protected override bool ShouldPerformOperation(ILadderPath path, object obj)
        {
            // Only a Sequence located exactly at the target path qualifies; any other object, or a
            // sequence at another path, is passed over.
            return obj is Sequence && path.Equals(_targetPath);
        }

        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            // Works on a copy, so the existing sequence's element array stays untouched and the
            // result is a new Sequence.
            var newElements = existingSequence.Elements.ToList();

            // Tracks whether any block was flattened, so that an unchanged sequence can be
            // returned as the same instance.
            var modification = false;

            // Example: for [A, B], where B's main input holds [X, Y], at i = 1 B becomes B' and X,
            // Y are inserted before it, giving [A, X, Y, B']. i then advances by 2 to 3 and the
            // loop increment takes it to 4, so neither the lifted elements nor B' are visited
            // again.
            for (int i = 0; i < newElements.Count; i++)
            {
                if (newElements[i] is Block existingBlock && !existingBlock.HasEmptyInput())
                {
                    var inputs = existingBlock.Inputs;
                    // Copies the input array so that only the main input slot differs in the new
                    // block; the other inputs keep their original objects.
                    var newInputs = new Input[inputs.Length];
                    inputs.CopyTo(newInputs, 0);
                    var mainInputIndex = existingBlock.GetMainInputIndex().Value;

                    var existingInput = inputs[mainInputIndex].Sequence;
                    var existingInputElements = existingInput.Elements;
                    var newSequence = Sequence.Void;

                    // The main input keeps its pin but gets the empty Sequence.Void, since its
                    // elements now sit in the outer sequence.
                    newInputs[mainInputIndex] = new Input(inputs[mainInputIndex].Pin, newSequence);
                    // Maps the old input, inner sequence and block to their replacements, so
                    // lookups that start from the old objects find the rebuilt ones.
                    ReplacedObjects[inputs[mainInputIndex]] = newInputs[mainInputIndex];

                    var newBlock = new Block(existingBlock.BlockType, existingBlock.Instance, existingBlock.CallType, newInputs, existingBlock.Outputs, existingBlock.En, existingBlock.Eno);

                    ReplacedObjects[existingInput] = newSequence;
                    ReplacedObjects[existingBlock] = newBlock;

                    newElements[i] = newBlock;
                    // Inserting at i, before the rebuilt block, keeps the lifted elements ahead of
                    // the block they feed.
                    newElements.InsertRange(i, existingInputElements);

                    // Skips over the inserted elements; with the loop increment, i then lands just
                    // past the rebuilt block.
                    i += existingInputElements.Length;

                    modification = true;
                
                } else if (newElements[i] is StructuredTextBlock existingStructuredTextBlock && !existingStructuredTextBlock.Input.IsEmpty())
                {
                    var existingInput = existingStructuredTextBlock.Input;
                    var existingCode = existingStructuredTextBlock.Code;
                    
                    var newSequence = Sequence.Void;
                    var newInput = new Input(existingInput.Pin, newSequence);

                    var existingInputSequence = existingInput.Sequence;
                    var existingInputSequenceElements = existingInputSequence.Elements;
                    ReplacedObjects[existingInput] = newInput;

                    var newStructuredTextBlock = new StructuredTextBlock(existingCode, newInput, existingStructuredTextBlock.Output);

                    ReplacedObjects[existingInputSequence] = newSequence;
                    ReplacedObjects[existingStructuredTextBlock] = newStructuredTextBlock;

                    newElements[i] = newStructuredTextBlock;
                    newElements.InsertRange(i, existingInputSequenceElements);

                    i += existingInputSequenceElements.Length;

                    modification = true;
                
                }
            }

            // When no block was flattened, no new sequence is created and no entry for the outer
            // sequence is added to ReplacedObjects.
            if (!modification)
                return existingSequence;

            var resultSequence = new Sequence(newElements.ToArray());
            // Records the outer sequence, so its old instance maps to the flattened one.
            ReplacedObjects[existingSequence] = resultSequence;

            return resultSequence;
        }

        #region Unsupported
        /// <summary>
        /// These overloads return null; this visitor rewrites only sequences, through the overload
        /// above.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected override LadderDataModel PerformOperation(LadderDataModel existingModel)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Network PerformOperation(Network existingNetwork)
        {
            return null;
        }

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
        #endregion

        /// <summary>
        /// Each Map overload records an old-to-new pair in ReplacedObjects, the same table that
        /// PerformOperation fills.
        /// </summary>
        protected override void Map(ParallelOpen existingParallelOpen, ParallelOpen newParallelOpen)
        {
            ReplacedObjects[existingParallelOpen] = newParallelOpen;
        }

        protected override void Map(ParallelClosed existingParallelClosed, ParallelClosed newParallelClosed)
        {
            ReplacedObjects[existingParallelClosed] = newParallelClosed;
        }

        protected override void Map(Sequence existingSequence, Sequence newSequence)
        {
            ReplacedObjects[existingSequence] = newSequence;
        }
    }
}
