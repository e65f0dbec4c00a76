/*
 * Visitor that puts a given element in place of the element at a target path. When the target's
 * parent resolves to an InVariable or OutVariable, the parent level is also a place where it acts.
 * Contacts, coils, jumps, returns, variables and closed parallels are replaced by the element
 * directly. A block with a main input and a structured text block are instead replaced by a
 * ParallelOpen holding their input sequence followed by the new element. Model, network, sequence,
 * parallel-open, operand, input and output levels return null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    /// <summary>
    /// Operation hooks on the base class decide where to act (ShouldPerformOperation) and what to
    /// return per node type (PerformOperation).
    /// </summary>
    internal sealed class ReplaceVisitor : ModificationVisitorBase
    {
        /// <summary>
        /// The element to insert. For a single selection this is the element after splitting in the
        /// constructor.
        /// </summary>
        private readonly ILadderElement _element;
        private readonly bool _insertBlockST;
        /// <summary>
        /// Parent of the target. It is used both to match a variable parent and to find the
        /// grandparent for OutVariable handling.
        /// </summary>
        private readonly ILadderPath _targetParentPath;

        public ReplaceVisitor(IIdentificationModel identificationModel, ILadderPath targetPath, ILadderElement element, ILadderVisitorService lvs, bool dryRun, bool multiselection)
            : base(identificationModel, targetPath, lvs, dryRun)
        {
            ExceptionUtil.VerifyNotNull(element, "element");

            var insertBlock = element is Block;
            _insertBlockST = element is StructuredTextBlock;
            _element = element;

            _targetParentPath = targetPath.GetParent();

            // For a single selection, a block is wrapped in a one-element Sequence and passed to
            // the base class's split method. The first resulting element, which must be of the
            // same block kind, becomes _element. With multiselection the element is used as given.
            if (!multiselection)
            {
                if (insertBlock)
                {
                    _element = SplitBlock(new Sequence(element), new List<ILadderElement>(),-1).Elements.QuickFirst() as Block;
                    ExceptionUtil.VerifyNotNull(_element, "_element");
                }
                else if (_insertBlockST)
                {
                    _element = SplitStructuredTextBlock(new Sequence(element), new List<ILadderElement>(), -1).Elements.QuickFirst() as StructuredTextBlock;
                    ExceptionUtil.VerifyNotNull(_element, "_element");
                }
            }
        }

        /// <summary>
        /// No precondition is checked before traversal.
        /// </summary>
        protected override bool CheckBeforeTraversal()
        {
            return true;
        }

        protected override bool ShouldPerformOperation(ILadderPath path, object obj)
        {
            if (path.Equals(_targetPath))
            {
                return true;
            }
            // A null parent path can only match the target itself. The parent matches only if it
            // resolves to an InVariable or OutVariable.
            if (_targetParentPath != null && path.Equals(_targetParentPath))
            {
                var obj1 = _identificationModel.GetObject(_targetParentPath);
                if (obj1 is InVariable || obj1 is OutVariable)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Container levels are not replaced by this visitor.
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
        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            return null;
        }

        protected override ILadderElement PerformOperation(Contact existingContact)
        {
            return _element;
        }

        protected override ILadderElement PerformOperation(Coil existingCoil)
        {
            return _element;
        }

        /// <summary>
        /// For example, a block whose main input sequence is [A, B] becomes
        /// ParallelOpen(Sequence[A, B, element]). A block with no inputs or no main input index is
        /// replaced by the element alone.
        /// </summary>
        protected override ILadderElement PerformOperation(Block existingBlock)
        {
            if (existingBlock.Inputs.Length > 0)
            {
                var inputIndex = existingBlock.GetMainInputIndex();
                if (inputIndex.HasValue)
                {
                    var elements = existingBlock.Inputs[inputIndex.Value].Sequence.Elements.Concat(new[] { _element });
                    return new ParallelOpen(new Sequence(elements.ToArray()));
                }
            }
            return _element;
        }

        /// <summary>
        /// Always built from the single Input, in the same way as a block with a main input.
        /// </summary>
        protected override ILadderElement PerformOperation(StructuredTextBlock existingStructuredTextBlock)
        {
            var elements = existingStructuredTextBlock.Input.Sequence.Elements.Concat(new[] { _element });
            return new ParallelOpen(new Sequence(elements.ToArray()));
        }

        protected override ILadderElement PerformOperation(Jump existingJump)
        {
            return _element;
        }

        protected override ILadderElement PerformOperation(Return existingReturn)
        {
            return _element;
        }

        protected override ILadderElement PerformOperation(InVariable existingInVariable)
        {
            return _element;
        }

        /// <summary>
        /// Reached both as the target and as the variable parent of the target. The element
        /// replaces it only if the grandparent of the target resolves to a Sequence, or if the
        /// element is itself an OutVariable; otherwise null is returned.
        /// </summary>
        protected override ILadderElement PerformOperation(OutVariable existingOutVariable)
        {
            var path = _targetParentPath.GetParent();
            if (_identificationModel.GetObject(path) is Sequence || _element is OutVariable)
            {

                return _element;
            }
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(ParallelOpen existingParallelOpen)
        {
            return null;
        }

        /// <summary>
        /// A closed parallel is replaced whole by the element.
        /// </summary>
        protected override ILadderElement PerformOperation(ParallelClosed existingParallelClosed)
        {
            return _element;
        }

        /// <summary>
        /// Operand, pin input and pin output levels are not replaced by this visitor.
        /// </summary>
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
