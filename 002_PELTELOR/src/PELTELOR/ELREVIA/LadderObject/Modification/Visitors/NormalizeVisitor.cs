/*
 * Normalizes the ladder sequence found at a single target path into a flatter, chained shape, and
 * records rewritten objects in the inherited ReplacedObjects map, keyed by the old object. The
 * Sequence overload runs a fixed pipeline in which each step works on the previous step's result.
 * First, the linked input elements of qualifying blocks and structured text blocks are moved in
 * front of them. Next, unflagged first block outputs are pulled out as out variables, and block
 * input sequences get a leading void in variable where needed. Finally, parallel opens absorb the
 * element after them and parallels with zero or one branch are dissolved. The ParallelOpen and
 * ParallelClosed overloads merge nested parallels into their parent's branch list, and every other
 * PerformOperation overload returns null.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    internal sealed class NormalizeVisitor : ModificationVisitorBase
    {
        /// <summary>
        /// Passes all arguments unchanged to the base; this class declares no fields of its own.
        /// </summary>
        public NormalizeVisitor(IIdentificationModel identificationModel, ILadderPath targetPath, ILadderVisitorService lvs, bool dryRun) : base(identificationModel, targetPath, lvs, dryRun)
        {
        }

        protected override bool CheckBeforeTraversal()
        {
            // No blocking checks required.
            return true;
        }

        protected override bool ShouldPerformOperation(ILadderPath path, object obj)
        {
            // Only the object located exactly at the target path is normalized; every other path
            // visited during traversal is skipped.
            return path.Equals(_targetPath);
        }

        protected override LadderDataModel? PerformOperation(LadderDataModel existingModel)
        {
            // Data models and networks are never rewritten by this visitor.
            return null;
        }

        protected override Network? PerformOperation(Network existingNetwork)
        {
            return null;
        }

        protected override Sequence? PerformOperation(Sequence existingSequence)
        {
            // Replacing blocks into chainable blocks simplification.
            Sequence? sequentializedSequence = SequentializeBlocks(existingSequence);
            // This runs after sequentializing, so blocks moved in from input sequences are also
            // checked for a main output. Example: if B1 is marked for sequentializing and has main
            // input [B2(o0 -> V)], and only B2 lacks a flagged main output, then [B1] first
            // becomes [B2, B1'] and then [B2', V, B1'].
            sequentializedSequence = ExtractBlockMainOutputs(sequentializedSequence);
            // This step changes the sequence only when it is a block input sequence whose first
            // element needs a void in variable in front of it.
            sequentializedSequence = AddInVarBeforeElementsForSpecialBlockSequencesElements(sequentializedSequence);

            // Conversion of the elements structure into a flat structure for better handling.
            List<ILadderElement> elementsList = sequentializedSequence.Elements.ToList();

            // Normalize the padding of the elements above and below the ones in parallel branches.
            PadElementsIntoFirstBranch(elementsList);

            // Focus on internal sequences.
            elementsList = elementsList.SelectMany(existingElement =>
            {
                // A visitor that descends through an existing element is no longer responsible for replacing its attributes or the attributes belonging to its internal elements, as this falls under the responsibility of the visitor for the union between the attribute and the element.
                // However, it is still the responsibility of the descending visitor to reindex that element.

                switch (existingElement)
                {
                    case ParallelOpen existingParallelOpen:
                        // Parallels with zero or one branch are dissolved into the surrounding
                        // elements; those with two or more are kept.
                        return ApplyParallelRules(existingParallelOpen, existingParallelOpen.Branches);

                    case ParallelClosed existingParallelClosed:
                        return ApplyParallelRules(existingParallelClosed, existingParallelClosed.Branches);
                }

                // Any other element is wrapped in a one-item collection, so SelectMany keeps the
                // original order.
                return [existingElement];
            }).ToList();

            // Although it is not the responsibility of the current visitor to replace the parallel open and its internal sequences, if these have already been replaced in the descent, it is also the responsibility of the visitor itself to adjust the new parallel open element.
            sequentializedSequence = new(elementsList.ToArray());

            // A new Sequence object is returned even when no step changed anything.
            return sequentializedSequence;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement? PerformOperation(Contact existingContact)
        {
            // Leaf elements are not rewritten individually; they only move or change through the
            // Sequence overload above.
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement? PerformOperation(Coil existingCoil)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement? PerformOperation(Block existingBlock)
        {
            // Blocks are not rewritten here; sequentializing and main-output extraction happen
            // when their containing sequence is normalized.
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement? PerformOperation(StructuredTextBlock existingStructuredTextBlock)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement? PerformOperation(Jump existingJump)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement? PerformOperation(Return existingReturn)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement? PerformOperation(InVariable existingInVariable)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement? PerformOperation(OutVariable existingOutVariable)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement? PerformOperation(ParallelOpen existingParallelOpen)
        {
            // Filtering of ParallelOpens already selected in this normalization.
            List<Sequence> branchesList = new();
            // An index is used because the first branch is treated differently: it is kept even
            // when empty, while later empty branches are dropped.
            for (int i = 0; i < existingParallelOpen.Branches.Length; i++)
            {
                Sequence existingBranch = existingParallelOpen.Branches[i];

                if (existingBranch.IsEmpty() && i > 0)
                {
                    continue;
                }

                // A branch that starts with its own ParallelOpen is spliced in: the nested first
                // branch takes this branch's place, and the nested remaining branches follow it.
                // Example: branches [[P2([a],[b]), c], [d]] become [[a, c], [b], [d]].
                if (existingBranch.Elements.FirstOrDefault() is ParallelOpen firstElementParallelOpen)
                {
                    Sequence newFirstBranch;
                    if (existingBranch.Elements.Length > 1)
                    {
                        List<ILadderElement> remainingElements = new();
                        remainingElements.AddRange(existingBranch.Elements.Skip(1));
                        newFirstBranch = new(firstElementParallelOpen.Branches[0].Elements.Concat(remainingElements).ToArray());
                    }
                    else
                    {
                        // With no trailing elements, the nested first branch Sequence object
                        // itself is reused as the new branch.
                        newFirstBranch = firstElementParallelOpen.Branches[0];
                    }

                    branchesList.Add(newFirstBranch);
                    branchesList.AddRange(firstElementParallelOpen.Branches.Skip(1));

                    // The nested ParallelOpen maps to the branch that absorbed its first branch,
                    // not to the new ParallelOpen.
                    ReplacedObjects[firstElementParallelOpen] = newFirstBranch;

                    continue;
                }

                branchesList.Add(existingBranch);
            }
            ParallelOpen newParallelOpen = new(branchesList.ToArray());
            // The outer ParallelOpen is mapped to a new instance even when no branch changed.
            ReplacedObjects[existingParallelOpen] = newParallelOpen;
            return newParallelOpen;
        }

        protected override ILadderElement? PerformOperation(ParallelClosed existingParallelClosed)
        {
            // Filtering of ParallelCloseds already selected in this normalization.
            List<Sequence> branchesList = new();
            List<ParallelClosed> multiplesParallelClosedsToOneParallelClosed = new();
            foreach (Sequence existingBranch in existingParallelClosed.Branches)
            {
                // Unlike the ParallelOpen overload, every empty branch is dropped here, including
                // the first.
                if (existingBranch.IsEmpty())
                {
                    continue;
                }

                // Only a branch made of exactly one ParallelClosed is flattened; a ParallelClosed
                // next to other elements stays inside its branch. Example: branches
                // [[PC2([x],[y])], [z], []] become [[x], [y], [z]].
                if (existingBranch.Elements.Length == 1 && existingBranch.Elements[0] is ParallelClosed onlyElementParallelClosed)
                {
                    branchesList.AddRange(onlyElementParallelClosed.Branches);
                    multiplesParallelClosedsToOneParallelClosed.Add(onlyElementParallelClosed);

                    continue;
                }

                branchesList.Add(existingBranch);
            }
            ParallelClosed newParallelClosed = new(branchesList.ToArray());
            ReplacedObjects[existingParallelClosed] = newParallelClosed;
            // Each absorbed ParallelClosed maps to the same new ParallelClosed as the outer one,
            // so several old objects share one replacement.
            foreach (ParallelClosed multipleParallelClosedToOneParallelClosed in multiplesParallelClosedsToOneParallelClosed)
            {
                ReplacedObjects[multipleParallelClosedToOneParallelClosed] = newParallelClosed;
            }
            return newParallelClosed;
        }

        [ExcludeFromCodeCoverage]
        protected override Operand? PerformOperation(Operand existingOperand)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Input? PerformOperation(Input existingInput)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override Output? PerformOperation(Output existingOutput)
        {
            return null;
        }

        /// <summary>
        /// Moves the elements of a qualifying block's main input sequence, or of a structured text
        /// block's input, in front of that element, and leaves the input pointing at Sequence.Void.
        /// When nothing qualified, the original sequence object is returned and no entry is added
        /// for it.
        /// </summary>
        private Sequence SequentializeBlocks(Sequence existingSequence)
        {
            List<ILadderElement> elementsList = existingSequence.Elements.ToList();
            bool existsModificationsSequentializeBlocks = false;
            int i;
            for (i = 0; i < elementsList.Count; i++)
            {
                // The main input index is read with the null-forgiving operator, so a qualifying
                // block whose GetMainInputIndex returned null would throw
                // InvalidOperationException at .Value.
                if (elementsList[i] is Block existingBlock && existingBlock.IsToSequentialize())
                {
                    Input[] existingBlockInputs = existingBlock.Inputs;
                    Input[] newBlockInputs = new Input[existingBlockInputs.Length];
                    // The copy keeps the existing block's Inputs array unmodified when the main
                    // input slot is replaced.
                    existingBlockInputs.CopyTo(newBlockInputs, 0);

                    int mainInputIndex = existingBlock.GetMainInputIndex()!.Value;

                    Sequence linkedSequence = existingBlockInputs[mainInputIndex].Sequence;
                    ILadderElement[] elementsFromLinkedSequence = linkedSequence.Elements;
                    Sequence voidSequence = Sequence.Void;
                    newBlockInputs[mainInputIndex] = new(existingBlockInputs[mainInputIndex].Pin, voidSequence);
                    ReplacedObjects[existingBlockInputs[mainInputIndex]] = newBlockInputs[mainInputIndex];

                    Block sequentializedBlock = new(existingBlock.BlockType, existingBlock.Instance, existingBlock.CallType, newBlockInputs, existingBlock.Outputs, existingBlock.En, existingBlock.Eno);
                    ReplacedObjects[linkedSequence] = voidSequence;
                    ReplacedObjects[existingBlock] = sequentializedBlock;

                    elementsList[i] = sequentializedBlock;
                    // The moved elements are inserted at i, which pushes the new block to just
                    // after them. Example: [A, B(main input [X, Y])] gives [A, X, Y, B'] and i
                    // moves from 1 to 3, the position of B'. The loop's increment then continues
                    // past B' without revisiting X and Y.
                    elementsList.InsertRange(i, elementsFromLinkedSequence);
                    i += elementsFromLinkedSequence.Length;

                    existsModificationsSequentializeBlocks = true;

                    continue;
                }

                // A structured text block has a single input, so it qualifies whenever that input
                // is non-empty, with no main-index lookup.
                if (elementsList[i] is StructuredTextBlock existingStructuredTextBlock && !existingStructuredTextBlock.Input.IsEmpty())
                {
                    Input existingStructuredTextBlockInput = existingStructuredTextBlock.Input;
                    Sequence voidSequence = Sequence.Void;
                    Input newStructuredTextBlockInput = new(existingStructuredTextBlockInput.Pin, voidSequence);

                    Sequence existingStructuredTextBlockInputLinkedSequence = existingStructuredTextBlockInput.Sequence;
                    ILadderElement[] elementsFromLinkedSequence = existingStructuredTextBlockInputLinkedSequence.Elements;

                    ReplacedObjects[existingStructuredTextBlockInput] = newStructuredTextBlockInput;
                    StructuredTextBlock sequentializedStructuredTextBlock = new(existingStructuredTextBlock.Code, newStructuredTextBlockInput, existingStructuredTextBlock.Output);

                    ReplacedObjects[existingStructuredTextBlockInputLinkedSequence] = voidSequence;
                    ReplacedObjects[existingStructuredTextBlock] = sequentializedStructuredTextBlock;

                    elementsList[i] = sequentializedStructuredTextBlock;
                    elementsList.InsertRange(i, elementsFromLinkedSequence);
                    i += elementsFromLinkedSequence.Length;

                    existsModificationsSequentializeBlocks = true;

                    continue;
                }
            }

            if (!existsModificationsSequentializeBlocks)
            {
                return existingSequence;
            }

            Sequence sequentializedSequence = new(elementsList.ToArray());
            ReplacedObjects[existingSequence] = sequentializedSequence;
            return sequentializedSequence;
        }

        /// <summary>
        /// Example: [B(o0 -&gt; V, o1), C] becomes [B'(o0 -&gt; null, o1), V, C]. As with
        /// sequentializing, the original sequence object is returned when no block qualified.
        /// </summary>
        private Sequence ExtractBlockMainOutputs(Sequence existingSequence)
        {
            #region Local Functions

            // If any of the block's outputs is present, and if none is flagged as the main output, then it is necessary to remove the first output, linking its out variable to the element right after the block.

            bool ShouldHasMainOutput(Block block)
            {
                // A block with no outputs has nothing to extract.
                if (!block.Outputs.Any())
                {
                    return false;
                }

                return !block.GetMainOutputIndex().HasValue;
            }

            #endregion

            List<ILadderElement> elementsList = existingSequence.Elements.ToList();
            bool existsModificationsExtractBlockOutputs = false;
            int i;
            for (i = 0; i < elementsList.Count; i++)
            {
                if (elementsList[i] is Block existingBlock && ShouldHasMainOutput(existingBlock))
                {
                    Output[] existingBlockOutputs = existingBlock.Outputs;
                    Output[] newBlockOutputs = new Output[existingBlockOutputs.Length];
                    // The copy keeps the existing block's Outputs array as it was when the first
                    // slot is replaced.
                    existingBlockOutputs.CopyTo(newBlockOutputs, 0);

                    Output existingMainOutput = existingBlockOutputs[0];

                    newBlockOutputs[0] = new(existingBlockOutputs[0].Pin, null);
                    ReplacedObjects[existingMainOutput] = newBlockOutputs[0];

                    // Either way, the out variable ends up directly after the block.
                    if (i + 1 < elementsList.Count)
                    {
                        elementsList.Insert(i + 1, existingMainOutput.OutVariable);
                    }
                    else
                    {
                        elementsList.Add(existingMainOutput.OutVariable);
                    }

                    Block sequentializedBlock = new(existingBlock.BlockType, existingBlock.Instance, existingBlock.CallType, existingBlock.Inputs, newBlockOutputs, existingBlock.En, existingBlock.Eno);
                    ReplacedObjects[existingBlock] = sequentializedBlock;

                    elementsList[i] = sequentializedBlock;
                    // This skips the inserted out variable, so the next iteration resumes at the
                    // element that originally followed the block.
                    i++;

                    existsModificationsExtractBlockOutputs = true;

                    continue;
                }
            }

            if (!existsModificationsExtractBlockOutputs)
            {
                return existingSequence;
            }

            Sequence normalizedSequence = new(elementsList.ToArray());
            ReplacedObjects[existingSequence] = normalizedSequence;
            return normalizedSequence;
        }

        /// <summary>
        /// Adjusts parallel branches that do not explicitly start at the first branch.
        /// </summary>
        private void PadElementsIntoFirstBranch(List<ILadderElement> elements)
        {
            // The list is edited in place. Each rewrite removes the element after the
            // ParallelOpen, so the loop's increment then lands on the element that was originally
            // two places later.
            for (int index = 0; index < elements.Count; index++)
            {
                // Other elements, and parallel opens with no branches, are left untouched.
                if (elements[index] is not ParallelOpen parallelOpen || parallelOpen.Branches.Length == 0)
                {
                    continue;
                }

                bool firstBranchIsEmpty = parallelOpen.Branches.QuickFirst().IsEmpty();

                // A directly following ParallelOpen becomes the whole first branch only when that
                // branch is empty. Example: [P([], [c]), Q] becomes [P'([Q], [c])].
                if (index + 1 < elements.Count &&
                    elements[index + 1] is ParallelOpen linkedParallelOpen &&
                    firstBranchIsEmpty)
                {
                    Sequence[] originalBranches = parallelOpen.Branches;
                    Sequence parallelOpenAsSequence = new([linkedParallelOpen]);
                    List<Sequence> newParallelOpenBranches = [parallelOpenAsSequence, .. originalBranches.Skip(1)];

                    parallelOpen = new(newParallelOpenBranches.ToArray());
                    elements[index] = parallelOpen;
                    elements.RemoveAt(index + 1);

                    continue;
                }

                // Otherwise, the following element is appended to the end of the first branch,
                // even if it is a ParallelOpen and the first branch is non-empty. Example: [P([a],
                // [b]), D] becomes [P'([a, D], [b])]. A ParallelOpen in last position has nothing
                // to absorb and stays as it is.
                if (index + 1 < elements.Count)
                {
                    ILadderElement linkedElement = elements[index + 1];

                    Sequence[] originalBranches = parallelOpen.Branches;
                    List<ILadderElement> originalFirstBranch = [.. originalBranches[0].Elements, linkedElement];
                    Sequence expandedFirstBranch = new(originalFirstBranch.ToArray());

                    List<Sequence> newParallelOpenBranches = [expandedFirstBranch, .. originalBranches.Skip(1)];

                    parallelOpen = new(newParallelOpenBranches.ToArray());
                    elements[index] = parallelOpen;
                    elements.RemoveAt(index + 1);

                    continue;
                }
            }
        }

        /// <summary>
        /// Adjusts block input sequences that start with a block without a linked main input, or with a structured text block, adding a void in variable ahead of them.
        /// </summary>
        private Sequence AddInVarBeforeElementsForSpecialBlockSequencesElements(Sequence currentSequence)
        {
            List<ILadderElement> elementsList = currentSequence.Elements.ToList();
            bool voidElementSpot = false;
            // Nothing changes unless the sequence has a path in the identification model, is
            // classified as a block input sequence and is non-empty.
            if (_identificationModel.GetPath(currentSequence) is not null &&
                currentSequence.GetKind(_identificationModel) == KindOfSequence.BlockInput &&
                !currentSequence.IsEmpty())
            {
                // Leading elements of any other type leave the sequence unchanged.
                switch (currentSequence.Elements[0])
                {
                    case Block block:
                        // A leading block without a main input index leaves the sequence
                        // unchanged.
                        int? mainInputIndex = block.GetMainInputIndex();
                        if (!mainInputIndex.HasValue)
                        {
                            return currentSequence;
                        }

                        // The void in variable is added only when the leading block's main input
                        // sequence is empty. Example: block input [B(empty main input), C] becomes
                        // [InVariable(Operand.Void), B, C].
                        if (block.Inputs[mainInputIndex.Value].Sequence.IsEmpty())
                        {
                            elementsList.Insert(0, new InVariable(Operand.Void));
                            voidElementSpot = true;
                        }

                        break;

                    case StructuredTextBlock:
                        // A leading structured text block always gets the void in variable,
                        // whatever its input holds.
                        elementsList.Insert(0, new InVariable(Operand.Void));
                        voidElementSpot = true;
                        break;
                }
            }

            if (!voidElementSpot)
            {
                return currentSequence;
            }

            Sequence newSequence = new(elementsList.ToArray());
            ReplacedObjects[currentSequence] = newSequence;
            return newSequence;
        }

        /// <summary>
        /// Applies specific rules to the parallel network.
        /// </summary>
        private IEnumerable<ILadderElement> ApplyParallelRules(ILadderElement parallel, IReadOnlyList<Sequence> branches)
        {
            // Example: a parallel with branches [[a, b]] is replaced by a and b in the enclosing
            // sequence. With no branches at all, it disappears entirely.
            switch (branches.Count)
            {
                case 0:
                    IEnumerable<ILadderElement> replaceElements = Enumerable.Empty<ILadderElement>();
                    // The map value here is an empty enumerable rather than a Sequence.
                    ReplacedObjects[parallel] = replaceElements;
                    return replaceElements;

                case 1:
                    ILadderElement[] replacedElements = branches[0].Elements;
                    // The map value is the branch Sequence, while the returned items are that
                    // branch's elements.
                    ReplacedObjects[parallel] = branches[0];
                    return replacedElements;

                default:
                    // With two or more branches, the element is returned as it is and no
                    // ReplacedObjects entry is made.
                    return [parallel];
            }
        }
    }
}
