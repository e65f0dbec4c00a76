/*
 * Moves the out-variable attached to a block's selected output pin onto the block's main output,
 * leaving the selected pin without a variable. The constructor derives the parent block, the
 * target's element index and the current main output index from the target path.
 * CheckBeforeTraversal and ShouldPerformOperation then limit the rewrite to that block when Eno is
 * false, the target output has a variable and the block reports a main output. Only
 * PerformOperation(Block) builds a replacement, and the Map overrides record rebuilt parallels and
 * sequences in ReplacedObjects.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    internal sealed class SetOutputConnectionVisitor : ModificationVisitorBase
    {
        private readonly Block _parentBlock;
        /// <summary>
        /// Set to -1 when the block reports no main output, which makes ShouldPerformOperation
        /// refuse every node.
        /// </summary>
        private readonly int _oldMainOutputIndex;
        /// <summary>
        /// Last entry of the target's element path, or 0 when that path is empty; PerformOperation
        /// turns it into an output index.
        /// </summary>
        private readonly int _index;

        public SetOutputConnectionVisitor(IIdentificationModel identificationModel, ILadderPath targetPath, ILadderVisitorService lvs, Boolean dryRun)
            : base(identificationModel, targetPath, lvs, dryRun)
        {
            // When the target has no parent, all three fields keep their defaults, and
            // CheckBeforeTraversal returns false because _parentBlock is null.
            ILadderPath blockPath = targetPath.GetParent();
            if (blockPath != null)
            {
                _parentBlock = identificationModel.GetObject(blockPath) as Block;

                if (_targetPath.ElementPath.Length != 0)
                {
                    _index = _targetPath.ElementPath.QuickLast();
                }
                
                int? mainOutputIndex = _parentBlock?.GetMainOutputIndex();
                if (mainOutputIndex != null)
                {
                    _oldMainOutputIndex = mainOutputIndex.Value;
                }
                else
                {
                    _oldMainOutputIndex = -1;
                }
            }
        }

        /// <summary>
        /// Traversal proceeds only when the parent is a Block with Eno false and the target is an
        /// Output that currently has an OutVariable; every other case returns false.
        /// </summary>
        protected override bool CheckBeforeTraversal()
        {
            if (_parentBlock != null)
            {
                if (_parentBlock.Eno)
                {
                    return false;
                }
                var targetOutput = TargetObject as Output;
                if (targetOutput != null)
                {
                   return (targetOutput.OutVariable != null);
                }
            }
            return false;
        }

        protected override bool ShouldPerformOperation(ILadderPath path, object obj)
        {
            // Equality with the block found at construction selects the single node to rewrite.
            return obj.Equals(_parentBlock) && _oldMainOutputIndex != -1;
        }

        /// <summary>
        /// No other node kind is rewritten by this visitor; each of these overloads returns null.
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

        protected override ILadderElement PerformOperation(Block existingBlock)
        {
            // Output pins are numbered after the inputs: with 2 inputs, an element path entry of 4
            // gives output index 4 - 2 - 1 = 1.
            int index = _index - existingBlock.Inputs.Length - 1; 
            var newOutputs = new Output[existingBlock.Outputs.Length];
            Array.Copy(existingBlock.Outputs, newOutputs, existingBlock.Outputs.Length);
            // The main output's new variable is read from existingBlock, not from newOutputs, so
            // clearing the selected pin first does not lose it. If the selected pin is the main
            // output, the next assignment restores its variable and the outputs end up as before.
            // Any variable the main output held before is replaced.
            newOutputs[index] = new Output(existingBlock.Outputs[index].Pin, null);
            newOutputs[_oldMainOutputIndex] = new Output(existingBlock.Outputs[_oldMainOutputIndex].Pin, existingBlock.Outputs[index].OutVariable);
            // Every other block property, including the inputs, is passed to the new Block as it
            // is.
            return new Block(existingBlock.BlockType, existingBlock.Instance, existingBlock.CallType, existingBlock.Inputs,
                               newOutputs, existingBlock.En, existingBlock.Eno);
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

        [ExcludeFromCodeCoverage]
        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            return null;
        }

        /// <summary>
        /// Each Map override records a rebuilt node in ReplacedObjects, keyed by the object it
        /// replaces.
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
