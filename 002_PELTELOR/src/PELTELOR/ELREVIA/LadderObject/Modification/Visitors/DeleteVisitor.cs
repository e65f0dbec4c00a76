/*
 * Removes one object from an immutable ladder model by rebuilding the object that holds it, which
 * is the parent of the target path. The constructor precomputes that parent path and whether the
 * target sits in an empty sequence. CheckBeforeTraversal then refuses empty sequences other than
 * parallel branches. ShouldPerformOperation selects only the parent, so the work falls to the
 * PerformOperation overload for the parent's type: the model drops a network, a sequence drops an
 * element, a parallel open drops its empty first branch, or an output gets a fresh variable. New
 * sequences and outputs, and every pair passed to Map, are recorded in ReplacedObjects against the
 * object they replace.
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
    internal sealed class DeleteVisitor : ModificationVisitorBase
    {
        /// <summary>
        /// Path of the object that contains the target; the only path at which
        /// ShouldPerformOperation lets an operation run.
        /// </summary>
        private readonly ILadderPath _targetParentPath;
        /// <summary>
        /// True when the object at targetPath.WithoutPart() is a Sequence with no elements; set
        /// once in the constructor.
        /// </summary>
        private readonly bool _isTargetingEmptySequence;
        /// <summary>
        /// Kind of that empty sequence; stays null unless _isTargetingEmptySequence is true.
        /// </summary>
        private readonly KindOfSequence? _sequenceKind;

        public DeleteVisitor(
            IIdentificationModel identificationModel,
            ILadderPath targetPath,
            ILadderVisitorService lvs,
            bool dryRun = false)
            : base(identificationModel, targetPath, lvs, dryRun)
        {
            _targetParentPath = targetPath.GetParent();
            // The as cast yields null when the object found there is not a Sequence, which leaves
            // the flag false.
            var targetingSequence = identificationModel.GetObject(targetPath.WithoutPart()) as Sequence;
            _isTargetingEmptySequence = targetingSequence != null && targetingSequence.IsEmpty();
            if (_isTargetingEmptySequence)
            {
                // The kind is looked up only for empty sequences, because CheckBeforeTraversal
                // consults it only then.
                _sequenceKind = targetingSequence.GetKind(identificationModel);
            }
        }

        protected override bool CheckBeforeTraversal()
        {
            // An empty sequence can be deleted only when it is a branch of a parallel open; any
            // other empty target stops the delete before traversal starts.
            if (_isTargetingEmptySequence && _sequenceKind != KindOfSequence.ParallelOpenBranch)
            {
                return false;
            }

            return true;
        }

        protected override bool ShouldPerformOperation(ILadderPath path, object obj)
        {
            // Matching the parent rather than the target means the container is rebuilt without
            // the target; for example, an element inside a sequence makes that sequence the object
            // that is rebuilt.
            return path.Equals(_targetParentPath);
        }

        protected override LadderDataModel PerformOperation(LadderDataModel existingModel)
        {
            // Copies the networks so the existing model is left unchanged, removes the target
            // network and builds a new model from the rest.
            var networks = new List<Network>(existingModel.Networks);
            var index = networks.IndexOf(TargetNetwork);
            // The target network must be in the list, since RemoveAt needs a non-negative index.
            Debug.Assert(index >= 0);
            networks.RemoveAt(index);

            return new LadderDataModel(networks.ToArray());
        }

        [ExcludeFromCodeCoverage]
        protected override Network PerformOperation(Network existingNetwork)
        {
            return null;
        }

        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            // Works on a copy of the elements and keeps the deleted element's index, so anything
            // moved out of the deleted element lands in the same place.
            var elements = new List<ILadderElement>(existingSequence.Elements);
            var index = elements.IndexOf(TargetElement);
            Debug.Assert(index >= 0);
            elements.RemoveAt(index);

            var targetBlock = TargetElement as Block;
            if (targetBlock != null)
            {
                // A block with a main input leaves that input's elements in its place: deleting B
                // from [A, B, C], where B's main input holds [X, Y], gives [A, X, Y, C]. A block
                // with no main input index simply disappears.
                var mainInputIndex = targetBlock.GetMainInputIndex();
                if (mainInputIndex != null)
                {
                    // the objects moved to the main input have no changes
                    elements.InsertRange(index, targetBlock.Inputs[mainInputIndex.Value].Sequence.Elements);
                }
            }
            else
            {
                // A structured text block has one input, and its elements are spliced in the same
                // way.
                var targetStructuredTextBlock = TargetElement as StructuredTextBlock;
                if (targetStructuredTextBlock != null)
                {
                    // the objects moved to the only input have no changes
                    elements.InsertRange(index, targetStructuredTextBlock.Input.Sequence.Elements);
                }
            }

            Sequence newSequence;
            if (elements.Any())
            {
                newSequence = new Sequence(elements.ToArray());
            }
            else
            {
                // When nothing remains, the sequence's kind decides the result: a block input
                // keeps a single InVariable(null), and any other sequence becomes Sequence.Void.
                if (existingSequence.GetKind(_identificationModel) == KindOfSequence.BlockInput)
                {
                    // no element could be moved from the deleted block to the left, so create a new empty input
                    newSequence = Sequence.Single(new InVariable(null));
                }
                else
                {
                    newSequence = Sequence.Void;
                }
            }
            // The replacement is recorded under the original sequence as well as returned.
            ReplacedObjects[existingSequence] = newSequence;

            return newSequence;
        }

        /// <summary>
        /// This and the other element, operand and input overloads build no replacement and return
        /// null; only the parallel open overload can produce a new element.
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
            // Only a parallel open with at least two branches whose first branch is empty
            // qualifies, and only when that branch is the very object targeted (reference
            // equality). For example, branches [empty, P, Q] become [P, Q]. With one branch, or a
            // non-empty first branch, null is returned.
            if (existingParallelOpen.Branches.Length > 1
                && existingParallelOpen.Branches[0].IsEmpty())
            {
                var targetSequence = TargetSequence;
                if (targetSequence != null && ReferenceEquals(existingParallelOpen.Branches[0], targetSequence))
                {
                    var branches = new List<Sequence>();
                    for (var i = 1; i < existingParallelOpen.Branches.Length; i++)
                    {
                        branches.Add(existingParallelOpen.Branches[i]);
                    }

                    return new ParallelOpen(branches.ToArray());
                }
            }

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

        protected override Output PerformOperation(Output existingOutput)
        {
            // Rebuilds the output with a new Pin carrying the same name and modifier and a new
            // OutVariable(null) in place of its variable, then records the replacement.
            var newOutput = new Output(new Pin(existingOutput.Pin.Name, existingOutput.Pin.Modifier), new OutVariable(null));
            ReplacedObjects[existingOutput] = newOutput;
            return newOutput;
        }

        /// <summary>
        /// The Map overloads record each existing sequence, parallel open and parallel closed
        /// against its new counterpart in ReplacedObjects.
        /// </summary>
        protected override void Map(Sequence existingSequence, Sequence newSequence)
        {
            ReplacedObjects[existingSequence] = newSequence;
        }
        protected override void Map(ParallelOpen existingParallelOpen, ParallelOpen newParallelOpen)
        {
            ReplacedObjects[existingParallelOpen] = newParallelOpen;
        }

        protected override void Map(ParallelClosed existingParallelClosed, ParallelClosed newParallelClosed)
        {
            ReplacedObjects[existingParallelClosed] = newParallelClosed;
        }
    }
}
