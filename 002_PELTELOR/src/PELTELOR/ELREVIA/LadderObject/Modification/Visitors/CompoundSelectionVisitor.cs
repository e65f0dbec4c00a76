/*
 * Walks a ladder model and collects the elements whose paths, as given by an IIdentificationModel,
 * are among the selected paths. Each one goes onto a stack as an AttributedLadderElement record
 * with its own path, its parent sequence path and the innermost enclosing parallel. A selected
 * element that lies under another selected path is merged into the record on top of the stack
 * instead. Parallels walk their own branches and fold the records found there into a rebuilt
 * parallel, and an unselected block folds the records from its inputs into a replacement parallel
 * or a single element. The caller then reads ComponentsToInsert in push order, along with the two
 * counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{

    /// <summary>
    /// State builds up over a walk and the stacks are never cleared, so each instance serves a
    /// single walk.
    /// </summary>
    public sealed class CompoundSelectionVisitor : ILadderVisitor
    {
        internal readonly IIdentificationModel _identificationModel;

        internal readonly ILadderPath _startPath;

        internal readonly LadderPathPart _targetPart;

        /// <summary>
        /// Selection is tested only with Contains, so path equality decides what counts as
        /// selected, and the array's order is not used.
        /// </summary>
        internal readonly ILadderPath[] _orderedSelectedPaths;

        internal readonly ILadderVisitorService _lvs;

        /// <summary>
        /// Holds placeholders for unselected blocks whose inputs are being walked, innermost block
        /// on top; HandleInnerBlockInputs pops its own block's placeholder.
        /// </summary>
        private readonly Stack<AttributedLadderElement> _visitedBlockStack = new Stack<AttributedLadderElement>();

        /// <summary>
        /// Holds the result. Records are pushed in walk order, and parallels and blocks pop the
        /// records of their contents and push one combined record in their place.
        /// </summary>
        private readonly Stack<AttributedLadderElement> _componentsToInsert = new Stack<AttributedLadderElement>();

        /// <summary>
        /// Path of the innermost parallel whose branches are being walked, null outside any
        /// parallel; it is stamped on each record so GetParallelBranches can claim its own records.
        /// </summary>
        private ILadderPath _currentlyRelevantParallelPath;

        /// <summary>
        /// Counts opening and closing parallels alike.
        /// </summary>
        private int _numberOfParallels;

        /// <summary>
        /// Counts Block and StructuredTextBlock visits, whether or not they are selected.
        /// </summary>
        private int _numberOfBlockLikes;

        internal CompoundSelectionVisitor(ILadderVisitorService lvs, IIdentificationModel identificationModel, ILadderPath[] orderedSelectedPaths)
        {
            ExceptionUtil.VerifyNotNull(identificationModel, "identificationModel");
            ExceptionUtil.VerifyNotNull(lvs, "lvs");

            _lvs = lvs;
            _identificationModel = identificationModel;
            _orderedSelectedPaths = orderedSelectedPaths;
        }

        internal int VisitedParallels
        {
            get { return _numberOfParallels; }
        }

        internal int VisitedBlockLikes
        {
            get { return _numberOfBlockLikes; }
        }

        internal IEnumerable<AttributedLadderElement> ComponentsToInsert
        {
            // A stack enumerates from the top, so reversing it yields the records in the order
            // they were pushed.
            get { return _componentsToInsert.Reverse(); }
        }

        public Traversal Visit(LadderDataModel model)
        {
            return CommonVisit(model);
        }

        public Traversal Visit(Network network)
        {
            return CommonVisit(network);
        }

        public Traversal Visit(Sequence seq)
        {
            return CommonVisit(seq);
        }

        public Traversal Visit(Operand operand)
        {
            return CommonVisit(operand);
        }

        public Traversal Visit(Contact contact)
        {
            return CommonVisit(contact);
        }

        public Traversal Visit(Coil coil)
        {
            return CommonVisit(coil);
        }

        /// <summary>
        /// A selected block is recorded whole through CommonVisit. An unselected block gets a
        /// placeholder, so that selected items inside its inputs can be folded into a replacement.
        /// In both cases the inputs, outputs and instance are walked by hand.
        /// </summary>
        public Traversal Visit(Block block)
        {
            _numberOfBlockLikes++;

            var currentPath = _identificationModel.GetPath(block);
            if (_orderedSelectedPaths.Contains(currentPath))
            {
                CommonVisit(block);
            }

            // The placeholder is a parallel with one void branch. CreateReplacementPO overwrites
            // its element and paths, and its ParallelOpen type is what HandleInnerBlockInputs
            // checks for.
            var topBlockReplacementItem = new AttributedLadderElement
            {
                Element = new ParallelOpen(new[] { Sequence.Void }),
                ParentSequencePath = currentPath.GetParent(),
                RelevantParallelPath = _currentlyRelevantParallelPath,
                OwnPath = currentPath
            };

            if (!_orderedSelectedPaths.Contains(currentPath))
            {
                _visitedBlockStack.Push(topBlockReplacementItem);   
            }

            // The paths are kept in input order, so index i here matches block.Inputs[i] when
            // records are sorted per input.
            var blockInputSequencePaths = new List<ILadderPath>();
            for (var i = 0; i < block.Inputs.Length; i++)
            {
                var input = block.Inputs[i];
                var inputPath = _identificationModel.GetPath(input.Sequence);
                blockInputSequencePaths.Add(inputPath);

                _lvs.AcceptVisitor(this, input);
            }

            foreach (var output in block.Outputs)
            {
                _lvs.AcceptVisitor(this, output);
            }

            // The instance is visited explicitly, like the inputs and outputs, so a selected
            // instance is recorded too.
            Visit(block.Instance);

            // This runs after all children, so their records sit on the stack above anything
            // pushed before the block.
            HandleInnerBlockInputs(currentPath, blockInputSequencePaths, block);

            // Returns Specific because the inputs and outputs were already walked by hand; walking
            // them again would record the selected items twice.
            return Traversal.Specific;
        }

        public Traversal Visit(StructuredTextBlock structuredTextBlock)
        {
            _numberOfBlockLikes++;

            return CommonVisit(structuredTextBlock);
        }

        public Traversal Visit(Jump jump)
        {
            return CommonVisit(jump);
        }

        public Traversal Visit(Return ret)
        {
            return CommonVisit(ret);
        }

        public Traversal Visit(InVariable inVariable)
        {
            return CommonVisit(inVariable);
        }

        public Traversal Visit(OutVariable outVariable)
        {
            return CommonVisit(outVariable);
        }

        /// <summary>
        /// The parallel's record is pushed whether or not the parallel itself is selected. Its
        /// branches hold only the selected records found inside it, or one void branch if there are
        /// none.
        /// </summary>
        public Traversal Visit(ParallelOpen parallelOpen)
        {
            _numberOfParallels++;

            var currentPath = _identificationModel.GetPath(parallelOpen);
            var parentPath = currentPath.GetParent();
            // Captured before GetParallelBranches, which points the field at this parallel while
            // its branches are walked.
            var prevRelevantParallelPath = _currentlyRelevantParallelPath;
            var ale = new ParallelOpen(GetParallelBranches(parallelOpen.Branches, currentPath));
            var item = new AttributedLadderElement
            {
                Element = ale,
                ParentSequencePath = parentPath,
                RelevantParallelPath = prevRelevantParallelPath,
                OwnPath = currentPath
            };

            _componentsToInsert.Push(item);

            // Specific, because GetParallelBranches has already walked the branches.
            return Traversal.Specific;
        }

        public Traversal Visit(ParallelClosed parallelClosed)
        {
            // Same as the ParallelOpen visit, but builds a ParallelClosed.
            _numberOfParallels++;

            var currentPath = _identificationModel.GetPath(parallelClosed);
            var parentPath = currentPath.GetParent();
            var prevRelevantParallelPath = _currentlyRelevantParallelPath;
            var ale = new ParallelClosed(GetParallelBranches(parallelClosed.Branches, currentPath));
            var item = new AttributedLadderElement
            {
                Element = ale,
                ParentSequencePath = parentPath,
                RelevantParallelPath = prevRelevantParallelPath,
                OwnPath = currentPath
            };

            _componentsToInsert.Push(item);

            return Traversal.Specific;
        }

        public Traversal Visit(Input input)
        {
            return CommonVisit(input);
        }

        public Traversal Visit(Output output)
        {
            return CommonVisit(output);
        }

        /// <summary>
        /// Folds the selected records found inside an unselected block into one record. Items
        /// inside an input go to that input's list, and items earlier in the block's own sequence
        /// go to the front of the main input. The non-empty lists then become the branches of the
        /// replacement.
        /// </summary>
        private void HandleInnerBlockInputs(ILadderPath path, List<ILadderPath> inputSequencePaths, Block block)
        {
            if (!_visitedBlockStack.Any())
            {
                return;
            }

            var topBlockReplacementItem = _visitedBlockStack.Peek();
            // A selected block pushed no placeholder, so the top may belong to an outer block;
            // nothing is folded in that case.
            if (!topBlockReplacementItem.OwnPath.Equals(path)
                || !(topBlockReplacementItem.Element is ParallelOpen))
            {
                return;
            }

            // Nothing has been recorded at all, so the placeholder is dropped and no record is
            // produced.
            if (!_componentsToInsert.Any())
            {
                _visitedBlockStack.Pop();
                return;
            }

            // One slot per block input; a slot stays null when its input has no selected records.
            var inputSequences = new List<AttributedLadderElement>[inputSequencePaths.Count];
            var topItem = _componentsToInsert.Peek();

            CollectDescendants(path, inputSequencePaths, inputSequences, topItem);

            // CollectDescendants may have emptied the stack.
            if (_componentsToInsert.Any())
            {
                topItem = _componentsToInsert.Peek();
                CollectMainSequence(path, inputSequences, topItem, block);
            }

            var numberOfBranches = new List<Sequence>();
            AttributedLadderElement parentSeq = null;
            // Empty inputs are skipped, so branch positions need not match input positions.
            // parentSeq ends up as the last record of the last non-empty input.
            for (var i = 0; i < inputSequences.Length; i++)
            {
                var inputSequence = inputSequences[i];
                if (inputSequence != null && inputSequence.Any())
                {
                    var inputElements = inputSequence.Select(item => item.Element);
                    numberOfBranches.Add(new Sequence(inputElements.ToArray()));
                    parentSeq = inputSequence.QuickLast();
                }
            }
            topBlockReplacementItem = _visitedBlockStack.Pop();

            // No item added to branch by user => no new block and no changes
            if (numberOfBranches.Any())
            {
                CreateReplacementPO(topBlockReplacementItem, numberOfBranches, parentSeq);
            }
        }

        /// <summary>
        /// Pops records off the top while they lie under the block and belong to one of its input
        /// sequences, either directly or deeper inside it. It stops at the first record that
        /// matches no input or lies outside the block, or when the stack runs dry.
        /// </summary>
        private void CollectDescendants(ILadderPath path, List<ILadderPath> inputSequencePaths, List<AttributedLadderElement>[] inputSequences, AttributedLadderElement topItem)
        {
            while (topItem.OwnPath.IsDescendantOf(path))
            {
                var addOnNextRun = false;
                for (var i = 0; i < inputSequencePaths.Count; i++)
                {
                    var inputSequencePath = inputSequencePaths[i];
                    if (topItem.ParentSequencePath.Equals(inputSequencePath)
                        || topItem.OwnPath.IsDescendantOf(inputSequencePath))
                    {
                        addOnNextRun = CollectDescendants_AddToList(inputSequences, topItem, i);
                    }
                }

                if (_componentsToInsert.Any() && addOnNextRun)
                {
                    topItem = _componentsToInsert.Peek();
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Pops the record being placed and inserts it right after the last record in the list that
        /// lies under its own path, or at the front if none does. Pops come in reverse walk order,
        /// so inserting at the front restores walk order. Example: list [A, B] with A under the new
        /// record T gives [A, T, B]. It always returns true.
        /// </summary>
        private bool CollectDescendants_AddToList(List<AttributedLadderElement>[] inputSequences, AttributedLadderElement topItem, int i)
        {
            _componentsToInsert.Pop();

            if (inputSequences[i] == null)
            {
                inputSequences[i] = new List<AttributedLadderElement>();
            }
            var inputElementList = inputSequences[i];

            if (inputElementList.Any())
            {
                // find correct insertion position
                var insertPosition = 0;
                for (var j = 0; j < inputElementList.Count; ++j)
                {
                    if (inputElementList[j].OwnPath.IsDescendantOf(topItem.OwnPath))
                    {
                        insertPosition = j + 1;
                    }
                }
                inputSequences[i].Insert(insertPosition, topItem);
            }
            else
            {
                inputElementList.Add(topItem);
            }
            return true;
        }

        /// <summary>
        /// Moves records whose parent sequence is the common ancestor of the block and the first
        /// top record, that is, records in the block's own sequence, to the front of the main
        /// input's list. The ancestor is computed once. The loop ends at the first record with
        /// another parent, when the block has no usable main input index, or when the stack is
        /// empty.
        /// </summary>
        private void CollectMainSequence(ILadderPath path, List<AttributedLadderElement>[] inputSequences, AttributedLadderElement topItem, Block block)
        {
            var commonAncestor = topItem.OwnPath.GetCommonAncestor(path);
            while (commonAncestor != null)
            {
                var addOnNextRun = false;
                var mainInputSequenceIndex = block.GetMainInputIndex();
                if ((mainInputSequenceIndex != null) && (inputSequences.Length > mainInputSequenceIndex.Value))
                {
                    var inputElementList = inputSequences[mainInputSequenceIndex.Value];
                    if (inputElementList == null)
                    {
                        inputElementList = new List<AttributedLadderElement>();
                        inputSequences[mainInputSequenceIndex.Value] = inputElementList;
                    }

                    if (topItem.ParentSequencePath.Equals(commonAncestor))
                    {
                        _componentsToInsert.Pop();
                        inputElementList.Insert(0, topItem);
                        addOnNextRun = true;
                    }
                }

                if (_componentsToInsert.Any() && addOnNextRun)
                {
                    topItem = _componentsToInsert.Peek();
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Turns the placeholder into the block's replacement. It is merged into the record below
        /// when it lies under another selected path, and pushed otherwise.
        /// </summary>
        private void CreateReplacementPO(AttributedLadderElement topBlockReplacementItem, List<Sequence> newBranches, AttributedLadderElement ale)
        {
            // in case there exists no branches, but we got an element we wish to replace the original with
            if (newBranches.Count == 1 && newBranches[0].Elements.Length == 1)
            {
                // With one branch of one element, that element replaces the block instead of a
                // one-branch parallel; ale is then that very element's record.
                topBlockReplacementItem.Element = ale.Element;
            }
            else
            {
                topBlockReplacementItem.Element = new ParallelOpen(newBranches.ToArray());
            }
            // Same path, different element!
            topBlockReplacementItem.OwnPath = ale.OwnPath;

            // Same parents!
            topBlockReplacementItem.ParentSequencePath = ale.ParentSequencePath;
            topBlockReplacementItem.RelevantParallelPath = ale.RelevantParallelPath;

            if (_componentsToInsert.Any())
            {
                // Do not replace original items (block itself)
                if (_orderedSelectedPaths
                    .Where(path2 => !topBlockReplacementItem.OwnPath.Equals(path2))
                    .Any(topBlockReplacementItem.OwnPath.IsDescendantOf))
                {
                    var original = _componentsToInsert.Pop();
                    var toInsert = MaybeMergeElement(original, topBlockReplacementItem);
                    original.Element = toInsert;
                    _componentsToInsert.Push(original);
                }
                else
                {
                    _componentsToInsert.Push(topBlockReplacementItem);
                }
            }
            else
            {
                _componentsToInsert.Push(topBlockReplacementItem);
            }
        }

        /// <summary>
        /// Records selected elements only. Every object returns Default, so traversal goes on into
        /// its children.
        /// </summary>
        private Traversal CommonVisit(Object obj)
        {
            var currentPath = _identificationModel.GetPath(obj);

            // Before other checks, just check for selection
            if (_orderedSelectedPaths.Contains(currentPath))
            {
                var parentPath = currentPath.GetParent();
                var untypedLadderElement = obj as ILadderElement;
                var item = new AttributedLadderElement
                {
                    Element = CompoundSelectionDataService.MaybeSplitElement(untypedLadderElement),
                    ParentSequencePath = parentPath,
                    RelevantParallelPath = _currentlyRelevantParallelPath,
                    OwnPath = currentPath
                };

                // The element lies under another selected path. Example: for a contact inside a
                // selected block, the block's record is already on top, so the contact is merged
                // into it through AddItemToBlock.
                if (_orderedSelectedPaths.
                    Where(path => !currentPath.Equals(path))
                    .Any(currentPath.IsDescendantOf)
                    && _componentsToInsert.Any())
                {
                    // Inside an unselected block being walked, the record is pushed as is, so
                    // HandleInnerBlockInputs can sort it into an input.
                    if (_visitedBlockStack.Any() && currentPath.IsDescendantOf(_visitedBlockStack.Peek().OwnPath))
                    {
                        _componentsToInsert.Push(item);
                    }
                    else
                    {
                        var original = _componentsToInsert.Pop();
                        var toInsert = MaybeMergeElement(original, item);
                        original.Element = toInsert;
                        _componentsToInsert.Push(original);
                    }
                }
                else
                {
                    _componentsToInsert.Push(item);
                }
            }

            return Traversal.Default;
        }

        /// <summary>
        /// Returns the element that replaces the top record's element. A Block gets the new element
        /// added to the input its path points at, and a StructuredTextBlock gets it appended to its
        /// input sequence. Any other element comes back unchanged, so the merged record is dropped.
        /// </summary>
        private ILadderElement MaybeMergeElement(AttributedLadderElement originalElem, AttributedLadderElement elemToMergeIntoExisting)
        {
            // Merge current item into current item in stack (instead of replacing)
            if (originalElem.Element is Block)
            {
                var existingInnerBlock = (Block)originalElem.Element;

                return AddItemToBlock(originalElem, elemToMergeIntoExisting, originalElem.OwnPath, existingInnerBlock);
            }
            if (originalElem.Element is StructuredTextBlock)
            {
                var existingInnerBlock = (StructuredTextBlock)originalElem.Element;
                // just assume that we want to add to contacts after the input sequence
                var sequence = new Sequence(existingInnerBlock.Input.Sequence.Elements.Concat(new[] { elemToMergeIntoExisting.Element }).ToArray());
                var input = new Input(existingInnerBlock.Input.Pin, sequence);
                return new StructuredTextBlock(existingInnerBlock.Code, input, existingInnerBlock.Output);
            }
            // some other item like operand or contact
            return originalElem.Element;
        }

        /// <summary>
        /// Rebuilds the block with the new element added to one input. The first path component
        /// below the block, minus one, picks the input: block path [0,2] and item path [0,2,1,0,0]
        /// give component 1, so input 0. All other fields are copied.
        /// </summary>
        private Block AddItemToBlock(AttributedLadderElement originalElem, AttributedLadderElement elemToMergeIntoExisting,
            ILadderPath currentBlockPath, Block existingInnerBlock)
        {
            // This is the first path component left after skipping the block's own components.
            var relativeBlockPath = elemToMergeIntoExisting.OwnPath.ElementPath.Skip(currentBlockPath.ElementPath.Length).QuickFirst();
            var updatedBlockInputIndex = relativeBlockPath - 1;

            var newInputs = new List<Input>();
            for (var i = 0; i < existingInnerBlock.Inputs.Length; ++i)
            {
                var pin = existingInnerBlock.Inputs[i].Pin;
                Sequence sequence;

                if (updatedBlockInputIndex == i)
                {
                    var input = existingInnerBlock.Inputs[updatedBlockInputIndex];
                    // When the chosen input starts with a nested block, the method recurses into
                    // it using the block path descended by (input+1, 0, 0).
                    if (input.Sequence.Elements.Any())
                    {
                        // look recursively deeper through the element tree
                        if (input.Sequence.Elements.QuickFirst() is Block)
                        {
                            var innerBlock = (Block)input.Sequence.Elements.QuickFirst();
                            var expectedNewPath = currentBlockPath.Descend(new ushort[] { (ushort)(updatedBlockInputIndex + 1), 0, 0 });
                            if (expectedNewPath.ElementPath.Length == elemToMergeIntoExisting.OwnPath.ElementPath.Length)
                            {
                                // The item is exactly at that depth, so it is appended after the
                                // existing elements instead of going into the nested block.
                                sequence = new Sequence(input.Sequence.Elements.Concat(new[] { elemToMergeIntoExisting.Element }).ToArray());
                            }
                            else
                            {
                                // For a deeper item, the input becomes a one-element sequence
                                // holding the updated nested block.
                                var newArr = new[] { AddItemToBlock(originalElem, elemToMergeIntoExisting, expectedNewPath, innerBlock) };
                                sequence = new Sequence(newArr);
                            }
                        }
                        else
                        {
                            // just assume that we want to add to contacts after the input sequence
                            sequence = new Sequence(input.Sequence.Elements.Concat(new[] { elemToMergeIntoExisting.Element }).ToArray());
                        }
                    }
                    else
                    {
                        sequence = new Sequence(input.Sequence.Elements.Concat(new[] { elemToMergeIntoExisting.Element }).ToArray());
                    }
                }
                else
                {
                    // Inputs not addressed by the item are kept as they are; if no input index
                    // matches, the block is rebuilt unchanged.
                    sequence = existingInnerBlock.Inputs[i].Sequence;
                }
                var updatedInput = new Input(pin, sequence);
                newInputs.Add(updatedInput);
            }

            return new Block(existingInnerBlock.BlockType, existingInnerBlock.Instance, existingInnerBlock.CallType,
                newInputs.ToArray(), // inputs = the modified element, separated into sequences
                existingInnerBlock.Outputs, existingInnerBlock.En, existingInnerBlock.Eno); // copy everything else
        }

        /// <summary>
        /// Walks each branch with this parallel as the relevant path, then pops the records stamped
        /// with it and groups them by parent sequence path, one group per branch. A nested parallel
        /// has already folded its own contents, and its record carries this parallel's path, so it
        /// is grouped here.
        /// </summary>
        private Sequence[] GetParallelBranches(Sequence[] branches, ILadderPath currentPath)
        {
            var stackItemsPerBranch = new Dictionary<ILadderPath, List<ILadderElement>>();
            var prevRelevantPath = _currentlyRelevantParallelPath;
            _currentlyRelevantParallelPath = currentPath;

            foreach (var branch in branches)
            {
                _lvs.AcceptVisitor(this, branch);
            }

            _currentlyRelevantParallelPath = prevRelevantPath;

            var item = _componentsToInsert.Count > 0 ? _componentsToInsert.Peek() : null;

            // Stops at the first record stamped with another parallel or none, so records pushed
            // before this parallel stay on the stack.
            while (item != null && item.RelevantParallelPath != null && item.RelevantParallelPath.Equals(currentPath))
            {
                var itemItem = _componentsToInsert.Pop();
                List<ILadderElement> nextElements;
                if (stackItemsPerBranch.TryGetValue(
                    itemItem.ParentSequencePath,
                    out nextElements))
                {
                    // Inserting at index 0 undoes the stack's reverse order within each branch.
                    nextElements.Insert(0, itemItem.Element);
                }
                else
                {
                    var elements = new List<ILadderElement> { itemItem.Element };
                    stackItemsPerBranch[itemItem.ParentSequencePath] = elements;
                }

                if (_componentsToInsert.Count == 0)
                {
                    break;
                }

                item = _componentsToInsert.Peek();
            }

            // get branch info ordered as planned (on PO creation)
            var toReturn = new List<Sequence>();
            foreach (var elements in stackItemsPerBranch.Values)
            {
                toReturn.Add(new Sequence(elements.ToArray()));
            }

            // as presented in the GUI -> order like presented
            if (toReturn.Count > 0)
            {
                // Keys were added starting from the last-walked branch, since popping runs
                // backwards; reversing lists the branches in the order they were walked.
                toReturn.Reverse();
                return toReturn.ToArray();
            }
            else
            {
                // With nothing selected, the result still has one branch, a void one.
                return new Sequence[] { Sequence.Void };
            }
        }
    }

    /// <summary>
    /// Pairs an element to insert with the paths that place it. CreateReplacementPO and the merge
    /// steps change it after it has been pushed.
    /// </summary>
    internal class AttributedLadderElement
    {
        internal ILadderElement Element { get; set; }

        /// <summary>
        /// The innermost parallel being walked when the record was made, null outside parallels;
        /// GetParallelBranches groups records on it.
        /// </summary>
        internal ILadderPath RelevantParallelPath { get; set; }

        /// <summary>
        /// Path of the sequence that holds the element; used to group branches and to pick the list
        /// for a block input.
        /// </summary>
        internal ILadderPath ParentSequencePath { get; set; }

        /// <summary>
        /// The element's own path, used for descendant checks against selections and blocks.
        /// </summary>
        internal ILadderPath OwnPath { get; set; }
    }
}
