/*
 * Computes cursor movement through a ladder diagram whose elements are addressed by ILadderPath
 * values. A current path and a direction are first normalised: breakpoint markers are mapped to
 * their element, and when a parent switch is requested the InterObjectNav family works out the
 * target. That family climbs through sequences, block inputs and outputs, parallel branches and
 * finally across networks. The resulting path is looked up in a dictionary of PathNavigationItem
 * objects, which supply the neighbour in the requested direction; moves that leave an object are
 * then adjusted to enter blocks, variables or empty sequences. The dictionary is the only state;
 * it is exposed through NavigationDictionary and cleared by Reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation
{
    /// <summary>
    /// Class representing one ladder instance partial tree.
    /// </summary>
    internal sealed class PathNavigation
    {
        public PathNavigation()
        {
        }

        /// <summary>
        /// Empties the item dictionary; until entries are added again through NavigationDictionary,
        /// GetPathOfNextNavigationElement returns null for every input, because every result comes
        /// from a dictionary item.
        /// </summary>
        internal void Reset()
        {
            _pathNavigationDict.Clear();
        }

        /// <summary>
        /// Hands out the live dictionary rather than a copy, so adding or removing entries through
        /// it directly changes what later navigation calls find.
        /// </summary>
        internal Dictionary<ILadderPath, PathNavigationItem> NavigationDictionary
        {
            get { return _pathNavigationDict; }
        }

        #region public functions

        /// <summary>
        /// Returns the path the cursor should move to, or null when no item is registered or a
        /// boundary is hit. The steps run in a fixed order: breakpoint mapping, then the optional
        /// parent switch, then the item lookup, then direction-specific adjustment. The out values
        /// come from the item, except defaultElementPath, which is the item's default element.
        /// </summary>
        internal ILadderPath GetPathOfNextNavigationElement(IIdentificationModel identificationModel, ILadderPath currentPath, NavigationDirection navDirection, bool switchToParent, out ILadderPath defaultElementPath, out bool otherObject, out bool boundsReached)
        {
            // The outs are assigned first so that the early null return and the no-item case still
            // leave defined values for the caller.
            otherObject = false;
            boundsReached = false;
            defaultElementPath = null;
            ILadderPath newPath = null;

            ILadderPath adaptedCurrentPath;
            // A breakpoint path is replaced by its element's operand, input or output part, and
            // the direction becomes None. The lookup then returns the item's Current target, so
            // the cursor lands on the element the breakpoint belongs to instead of moving a
            // further step.
            if (MayBeAdaptPathForBP(identificationModel, currentPath, out adaptedCurrentPath))
            {
                currentPath = adaptedCurrentPath;
                navDirection = NavigationDirection.None;
            }

            // InterObjectNav already applies the direction to find the target object. Setting None
            // afterwards makes the lookup return that target's Current position; keeping the
            // direction would move a second step.
            if (switchToParent)
            {
                currentPath = InterObjectNav(identificationModel, currentPath, navDirection);
                navDirection = NavigationDirection.None;
            }

            // InterObjectNav yields null at outer limits, for example when moving left from the
            // first element of a network sequence or when the path has no parent.
            if (currentPath == null)
                return null;

            PathNavigationItem pathNavItem;
            // The exact path is tried first and the part-less path second. As a result, an item
            // registered for an element also serves paths naming one of its parts, such as its
            // OperandExpression part, when that part has no entry of its own.
            if (!_pathNavigationDict.TryGetValue(currentPath, out pathNavItem))
                _pathNavigationDict.TryGetValue(currentPath.WithoutPart(), out pathNavItem);

            if (pathNavItem != null)
            {
                // Reported whenever an item was found, even if the directional call below returns
                // null.
                defaultElementPath = pathNavItem.DefaultElementPath;

                switch (navDirection)
                {
                    case NavigationDirection.Left:
                        newPath = pathNavItem.Left(out otherObject, out boundsReached);
                        break;
                    case NavigationDirection.Right:
                        newPath = pathNavItem.Right(out otherObject, out boundsReached);
                        // Only a move that leaves the current object is adjusted. The three
                        // adaptations run in this order, each taking the previous result and
                        // passing null through, so a block target is entered before the variable
                        // and empty-sequence checks look at it.
                        if (otherObject)
                        {
                            newPath = MaybeAdaptPathForBlockLike(identificationModel, currentPath, newPath);
                            newPath = MaybeAdaptPathForStandaloneInOutput(identificationModel, newPath);
                            newPath = MaybeAdaptPathForEmptySequence(identificationModel, newPath);
                        }
                        break;
                    case NavigationDirection.Up:
                        newPath = pathNavItem.Up(out otherObject, out boundsReached);
                        break;
                    case NavigationDirection.Down:
                        newPath = pathNavItem.Down(out otherObject, out boundsReached);
                        if (otherObject)
                            newPath = MaybeAdaptPathForBlockInOutput(identificationModel, newPath);
                        break;
                    default:
                        // None, and any other value, asks the item for its own current target
                        // without moving.
                        newPath = pathNavItem.Current(out otherObject, out boundsReached);
                        break;
                }
            }

            return newPath;
        }

        #endregion

        #region private functions

        /// <summary>
        /// Acts only on paths whose part is MonitoringBreakpoint. The part-less element is checked
        /// as Operand, then Input, then Output, and the matching editing part is attached. A null
        /// path, any other part or any other object type returns false with adaptedPath null, so
        /// the caller keeps both its path and its direction.
        /// </summary>
        private bool MayBeAdaptPathForBP(IIdentificationModel identificationModel, ILadderPath currentPath, out ILadderPath adaptedPath)
        {
            adaptedPath = null;

            if (currentPath == null || currentPath.Part != LadderPathPart.MonitoringBreakpoint)
                return false;

            ILadderPath currentPathNew = currentPath.WithoutPart();

            object objByPath = identificationModel.GetObject(currentPathNew);

            if (objByPath is Operand)
            {
                adaptedPath = currentPathNew.WithPart(LadderPathPart.OperandExpression);
                return true;
            }
            if (objByPath is Input)
            {
                adaptedPath = currentPathNew.WithPart(LadderPathPart.BlockInput);
                return true;
            }
            if (objByPath is Output)
            {
                adaptedPath = currentPathNew.WithPart(LadderPathPart.BlockOutput);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Follows newPath into blocks for as long as it points at a Block or StructuredTextBlock,
        /// so the cursor ends on real content inside a block rather than on the block itself. When
        /// currentPath carries the BlockInput part, newPath is returned untouched.
        /// </summary>
        private ILadderPath MaybeAdaptPathForBlockLike(IIdentificationModel identificationModel, ILadderPath currentPath, ILadderPath newPath)
        {
            Debug.Assert(currentPath != null, "currentPathmay not be null for this subfunction!");

            // only adapt when moving from a block/proc input/output
            if (currentPath.Part == LadderPathPart.BlockInput)
                return newPath;

            Block nextBlock;
            StructuredTextBlock structuredTextBlock;
            var isBlockItem = IsPathItemBlockitem(identificationModel, newPath, out nextBlock, out structuredTextBlock);

            while (isBlockItem)
            {
                ILadderPath newPathAdapt;
                // For a plain Block, HandleBlockAdaptation picks the first element of the first
                // input that is not just a variable. When the object is only a
                // StructuredTextBlock, the Block out is null, so this fails and the
                // structured-text branch below is used.
                if (HandleBlockAdaptation(nextBlock, identificationModel, out newPathAdapt))
                    newPath = newPathAdapt;
                else
                {
                    // A structured-text block with a non-empty input sequence is entered at its
                    // first element. A Block that cannot be adapted, or an empty structured-text
                    // input, ends the loop with newPath still on the block.
                    if (structuredTextBlock != null && structuredTextBlock.Input.Sequence.Elements.Length > 0)
                    {
                        var firstElement = structuredTextBlock.Input.Sequence.Elements.QuickFirst();
                        newPath = identificationModel.GetPath(firstElement);
                    }
                    else
                        break;
                }

                // Re-checks the new target so that nested blocks, where the first input element is
                // itself a block, are entered level by level until a non-block is reached.
                isBlockItem = IsPathItemBlockitem(identificationModel, newPath, out nextBlock, out structuredTextBlock);
            }
            return newPath;
        }

        /// <summary>
        /// If current object is a block or proc we need additional information.
        /// When moving from a var we don't need to care.
        /// </summary>
        private bool IsPathItemBlockitem(IIdentificationModel identificationModel, ILadderPath pathToCheck, out Block block, out StructuredTextBlock structuredTextBlock)
        {
            block = null;
            structuredTextBlock = null;

            if (pathToCheck == null)
                return false;

            var objPath = pathToCheck.WithoutPart();
            var obj = identificationModel.GetObject(objPath);

            block = obj as Block;
            structuredTextBlock = obj as StructuredTextBlock;
            return obj is Block || obj is StructuredTextBlock;
        }

        /// <summary>
        /// Scans the block's inputs in order and skips those whose sequence ends in an InVariable.
        /// It returns the path of the first element of the first other input. Any empty input
        /// sequence stops the scan with false, even if later inputs have content, and a block with
        /// no inputs also returns false. Example: input sequences [A, InVariable] and [B, C] give
        /// the path of B.
        /// </summary>
        private bool HandleBlockAdaptation(Block block, IIdentificationModel identificationModel, out ILadderPath adaptedNewPath)
        {
            adaptedNewPath = null;

            if (block == null)
                return false;

            for (int iInput = 0; iInput < block.Inputs.Length; iInput++)
            {
                var seq = block.Inputs[iInput].Sequence;

                if (seq.IsEmpty())
                    return false;
                if (seq.Elements.QuickLast() is InVariable)
                    continue;

                // there is no block/proc call anymore
                var nextObj = seq.Elements.QuickFirst();
                adaptedNewPath = identificationModel.GetPath(nextObj);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Passes null through. It returns null when the target object is an InVariable or
        /// OutVariable, and the target unchanged in every other case.
        /// </summary>
        private ILadderPath MaybeAdaptPathForBlockInOutput(IIdentificationModel identificationModel, ILadderPath newPath)
        {
            if (newPath == null)
                return null;

            // only adapt when newPath is not a block in parallel output
            var nextObj = identificationModel.GetObject(newPath);
            if (nextObj is InVariable || nextObj is OutVariable)
                return null;

            return newPath;
        }

        /// <summary>
        /// Moves from a standalone in/out variable to its operand
        /// </summary>
        private ILadderPath MaybeAdaptPathForStandaloneInOutput(IIdentificationModel identificationModel, ILadderPath newPath)
        {
            if (newPath == null)
                return null;

            var nextObj = identificationModel.GetObject(newPath);
            if (nextObj is InVariable || nextObj is OutVariable)
                return newPath.Descend(0).WithPart(LadderPathPart.OperandExpression);

            return newPath;
        }

        /// <summary>
        /// Applies only when nothing exists at newPath and its parent is a Sequence with no
        /// elements; the target then becomes that sequence's Last part, the single position an
        /// empty sequence offers. In every other case, including a missing object under a non-empty
        /// parent, newPath is returned unchanged.
        /// </summary>
        private ILadderPath MaybeAdaptPathForEmptySequence(IIdentificationModel identificationModel, ILadderPath newPath)
        {
            if (newPath == null)
                return null;

            var newPathObj = identificationModel.GetObject(newPath);

            if (newPathObj == null)
            {
                var parPath = newPath.GetParent();
                var seqObj = identificationModel.GetObject(parPath) as Sequence;
                if (seqObj != null && !seqObj.Elements.Any())
                    return parPath.WithPart(LadderPathPart.Last);
            }
            return newPath;
        }

        /// <summary>
        /// Changes the current path to another object if necessary
        /// </summary>
        /// <remarks>
        /// e.g. if currentPath is a sequence with IL_INTEROBJECT.
        /// </remarks>
        private ILadderPath InterObjectNav(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection)
        {
            var newPath = currentPath;
            ILadderPath parentPath;

            var seq = model.GetObject(currentPath.WithoutPart()) as Sequence;
            // Example: a path on an empty sequence S with the Last part starts the search at S
            // itself, while an element S/i with any part starts at its parent S.
            if (currentPath.Part == LadderPathPart.Last && seq != null && !seq.Elements.Any()) 
                parentPath = currentPath.WithoutPart();
            else
                parentPath = currentPath.WithoutPart().GetParent();

            // A null parent means there is nothing to climb to, and the caller then returns null.
            if (parentPath == null)
                return null;

            ILadderPath res;
            // The handler order matters. Last-part positions are resolved before block inputs and
            // outputs, and the generic upward walk only sees paths that none of these handlers
            // claimed.
            if (InterObjectNav_HandleSequenceInternal(model, currentPath, navDirection, out res))
                return res;

            if (InterObjectNav_HandleBlockInputOutput(model, currentPath, navDirection, out res))
                return res;

            // At each level a Sequence parent gets a direction-specific attempt, and any non-null
            // result ends the search. A Network parent returns the network's own path, so the walk
            // never climbs past a network. Otherwise the current and parent paths both move up one
            // level.
            while (!parentPath.IsRoot())  //stop when we are on top
            {
                var parentObj = model.GetObject(parentPath);

                var seq2 = parentObj as Sequence;
                if (seq2 != null)
                {
                    // A null result here, such as a vertical move in a network-kind sequence,
                    // makes the loop continue one level higher. With direction None, the non-null
                    // candidate passed in is returned unchanged and ends the search immediately.
                    newPath = InterObjectNav_HandleParentSequence(model, currentPath, navDirection, newPath, parentPath, seq2);
                    if (newPath != null)
                        return newPath;
                }

                if (parentObj is Network)
                    return parentPath;

                currentPath = parentPath;
                parentPath = parentPath.WithoutPart().GetParent();
            }
            // Reached only when the walk arrives at the root. At that point currentPath is the
            // topmost path visited, and InterNetworkNav expects it to name a network.
            return InterNetworkNav(model, currentPath, navDirection);
        }

        /// <summary>
        /// Case1: Currentpath is sequence inside other sequence and we press left:
        /// Take last element of sequence
        /// Case 2: We are on input or out of parallel blocks moving to the right => we go to output
        /// </summary>
        private bool InterObjectNav_HandleSequenceInternal(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, out ILadderPath pathToChoose)
        {
            pathToChoose = null;

            if (currentPath.Part != LadderPathPart.Last)
                return false;

            if (navDirection == NavigationDirection.Left)
            {
                var seq = model.GetObject(currentPath.WithoutPart()) as Sequence;
                if (seq != null)
                {
                    if (!seq.Elements.Any())
                        return false;

                    var lastElement = seq.Elements.QuickLast();
                    pathToChoose = model.GetPath(lastElement);
                    return true;
                }
            }
            else if (navDirection == NavigationDirection.Right)
            {
                var seq = model.GetObject(currentPath.WithoutPart()) as Sequence;
                if (seq != null && seq.GetKind(model) == KindOfSequence.BlockInput)
                {
                    pathToChoose = InterObjectNav_Horizontal_Block(model, currentPath, navDirection, seq);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Case 3: Switch from input to output of block
        /// Case 4: Switch from output to input of block
        /// Case 5: Switch between output and call
        /// Case 6: Case 4 and 5 from bottom to top
        /// </summary>
        private bool InterObjectNav_HandleBlockInputOutput(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, out ILadderPath pathToChoose)
        {
            if (InterObjectNav_HandleBlockInputOutputNavLeft(model, currentPath, navDirection, out pathToChoose))
                return true;

            if (InterObjectNav_HandleBlockInputOutputNavRight(model, currentPath, navDirection, out pathToChoose))
                return true;

            if (InterObjectNav_HandleBlockOutputNavUpOrDown(model, currentPath, navDirection, out pathToChoose))
                return true;

            if (InterObjectNav_HandleBlockInputNavUpOrDown(model, currentPath, navDirection, out pathToChoose))
                return true;

            return false;
        }

        /// <summary>
        /// Applies when the element's parent is an OutVariable. The variable's parent is stepped to
        /// its previous sibling for Up or its next sibling for Down, and that sibling must be an
        /// Output, otherwise the handler declines. An Output without a variable is selected by its
        /// BlockOutput part; otherwise its first child is used.
        /// </summary>
        private bool InterObjectNav_HandleBlockOutputNavUpOrDown(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, out ILadderPath pathToChoose)
        {
            pathToChoose = null;

            if (navDirection != NavigationDirection.Up && navDirection != NavigationDirection.Down)
                return false;

            var newCurrentPath = currentPath.WithoutPart().GetParent();

            var parentOfParent = model.GetObject(newCurrentPath);
            if (parentOfParent is OutVariable)
            {
                var parent = newCurrentPath.GetParent();
                if (navDirection == NavigationDirection.Up)
                    pathToChoose = parent.GetPrevious();
                else
                    pathToChoose = parent.GetNext();

                var nextSeqOut = model.GetObject(pathToChoose) as Output;

                if (nextSeqOut == null)
                    return false;
                if (nextSeqOut.OutVariable == null)
                    pathToChoose = pathToChoose.WithPart(LadderPathPart.BlockOutput);
                else
                    pathToChoose = pathToChoose.Descend(0); //new function implies pathPart OUTVARIABLE so we can take the descend path as it is

                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies only when the part-less path is an empty sequence. The sequence's parent is
        /// stepped to the previous or next sibling, and the result is that sibling's BlockInput
        /// part. A missing sibling, or one that is not an Input, declines.
        /// </summary>
        private bool InterObjectNav_HandleBlockInputNavUpOrDown(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, out ILadderPath pathToChoose)
        {
            pathToChoose = null;

            if (navDirection != NavigationDirection.Up && navDirection != NavigationDirection.Down)
                return false;

            var newCurrentPath = currentPath.WithoutPart();
            var seq = model.GetObject(newCurrentPath) as Sequence;
            if (seq != null && !seq.Elements.Any())
            {
                var parent = newCurrentPath.GetParent();
                if (navDirection == NavigationDirection.Up)
                    pathToChoose = parent.GetPrevious();
                else
                    pathToChoose = parent.GetNext();
                if (pathToChoose == null || !(model.GetObject(pathToChoose) is Input)) 
                    return false;
                pathToChoose = pathToChoose.WithPart(LadderPathPart.BlockInput);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits leftward moves by part: Operand-expression and BlockInput parts are treated as
        /// positions on an input, and every other part as a position on an output.
        /// </summary>
        private bool InterObjectNav_HandleBlockInputOutputNavLeft(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, out ILadderPath pathToChoose)
        {
            pathToChoose = null;

            if (navDirection != NavigationDirection.Left)
                return false;

            if (currentPath.Part == LadderPathPart.OperandExpression || currentPath.Part == LadderPathPart.BlockInput)
                return InterObjectNav_HandleBlockInputNavLeft(model, currentPath, out pathToChoose);

            return InterObjectNav_HandleBlockOutputNavLeft(model, currentPath, out pathToChoose);
        }

        /// <summary>
        /// The element's first child must be a block-input sequence. A non-empty one yields its
        /// last element, so Left from an input lands on the rightmost content of its sequence. An
        /// InVariable last element is entered to its first child's operand expression, and a null
        /// element path stays null through the conditional access.
        /// </summary>
        private bool InterObjectNav_HandleBlockInputNavLeft(IIdentificationModel model, ILadderPath currentPath, out ILadderPath pathToChoose)
        {
            pathToChoose = null;

            var parentPath = currentPath.WithoutPart().Descend(0);
            // inputsequence of block
            var seq = model.GetObject(parentPath) as Sequence;
            if (seq != null && seq.GetKind(model) == KindOfSequence.BlockInput)
            {
                if (seq.Elements.Length < 1) //empty inputsequence
                    return false;

                var lastElement = seq.Elements.QuickLast();
                if (lastElement is InVariable)
                    pathToChoose = model.GetPath(lastElement)?.Descend(0).WithPart(LadderPathPart.OperandExpression);
                else
                    pathToChoose = model.GetPath(lastElement);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies when the element's parent is an OutVariable and that variable's own parent is
        /// not a Sequence; the cursor then moves to that parent's BlockOutput part. A variable
        /// sitting inside a sequence is left to the generic upward walk.
        /// </summary>
        private bool InterObjectNav_HandleBlockOutputNavLeft(IIdentificationModel model, ILadderPath currentPath, out ILadderPath pathToChoose)
        {
            pathToChoose = null;

            var newCurrentPath = currentPath.WithoutPart().GetParent();
            if (model.GetObject(newCurrentPath) is OutVariable)
            {
                pathToChoose = newCurrentPath.GetParent();
                if (!(model.GetObject(pathToChoose) is Sequence))
                {
                    pathToChoose = pathToChoose.WithPart(LadderPathPart.BlockOutput);//go to output
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Covers two rightward cases. First, from an Operand, two levels up must be a block-input
        /// sequence, and the owner of that sequence is selected by its BlockInput part; a
        /// non-sequence object there does not decline. Second, from an OperandExpression part whose
        /// element's first child is an OutVariable, the cursor moves to that variable's operand.
        /// </summary>
        private bool InterObjectNav_HandleBlockInputOutputNavRight(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, out ILadderPath pathToChoose)
        {
            pathToChoose = null;

            if (navDirection != NavigationDirection.Right)
                return false;

            if (model.GetObject(currentPath.WithoutPart()) is Operand)
            {
                var outVarPath = currentPath.WithoutPart().GetParent().GetParent();
                var outVarSeq = model.GetObject(outVarPath) as Sequence;
                // only go to input if current parent is a blocktype
                if (outVarSeq != null && outVarSeq.GetKind(model) != KindOfSequence.BlockInput)
                    return false;
                pathToChoose = outVarPath.GetParent().WithPart(LadderPathPart.BlockInput);
                return true;
            }

            if (currentPath.Part == LadderPathPart.OperandExpression)
            {
                var nextPath = currentPath.WithoutPart().Descend(0);
                if (model.GetObject(nextPath) is OutVariable)
                {
                    pathToChoose = nextPath.Descend(0).WithPart(LadderPathPart.OperandExpression);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Try to determine new path if we've found a sequence as parentpath
        /// </summary>
        private ILadderPath InterObjectNav_HandleParentSequence(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, ILadderPath newPath, ILadderPath parentPath, Sequence seq)
        {
            if (navDirection == NavigationDirection.Left || navDirection == NavigationDirection.Right) // horizontal
                newPath = InterObjectNav_Horizontal(model, currentPath, navDirection, seq);
            else if (navDirection == NavigationDirection.Up || navDirection == NavigationDirection.Down) // vertical
                newPath = InterObjectNav_Vertical(model, currentPath, parentPath, navDirection, seq);

            return newPath;
        }

        /// <summary>
        /// Handle cases: simple, parallelbranches, block inputs
        /// </summary>
        private ILadderPath InterObjectNav_Horizontal(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, Sequence seq)
        {
            var newPath = currentPath.WithoutPart();

            var kindOfSeq = seq.GetKind(model);
            if (kindOfSeq == KindOfSequence.Network)
            {
                if (navDirection == NavigationDirection.Left)
                {
                    if (newPath.ElementPath.QuickLast() == 0)
                        newPath = null;
                    else
                    {
                        newPath = GetEndOfSubsequenceIfNeccessary(model, newPath.GetPrevious());
                    }
                }
                else if (navDirection == NavigationDirection.Right)
                    newPath = SequenceNavigateToRight(model, currentPath, newPath, seq);
            }
            else if (kindOfSeq == KindOfSequence.ParallelClosedBranch || kindOfSeq == KindOfSequence.ParallelOpenBranch)
            {
                newPath = InterObjectNav_Horizontal_Paralells(model, currentPath, navDirection, seq);
            }
            else if (kindOfSeq == KindOfSequence.BlockInput)
            {
                newPath = InterObjectNav_Horizontal_Block(model, currentPath, navDirection, seq);
            }
            return newPath;
        }

        /// <summary>
        /// Initial subfunction of <see cref="InterObjectNav_Horizontal"/> for parallels
        /// </summary>
        private ILadderPath InterObjectNav_Horizontal_Paralells(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, Sequence seq)
        {
            var newPath = currentPath.WithoutPart();
            if (navDirection == NavigationDirection.Left)
            {
                if (newPath.ElementPath.QuickLast() == 0)
                {
                    if (currentPath.Part == LadderPathPart.Last)
                        newPath = newPath.GetParent();  // from a line to the complete parallel element 
                    else
                        newPath = newPath.GetParent().GetParent(); // from the most left line to the parallel element itself
                }
                else
                    newPath = GetEndOfSubsequenceIfNeccessary(model, newPath.GetPrevious());
            }
            else if (navDirection == NavigationDirection.Right)
            {
                newPath = SequenceNavigateToRight(model, currentPath, newPath, seq);
            }
            return newPath;
        }

        /// <summary>
        /// Subfunction of <see cref="InterObjectNav_Horizontal"/> for paralleles (go right case)
        /// </summary>
        private ILadderPath SequenceNavigateToRight(IIdentificationModel model, ILadderPath currentPath, ILadderPath newPath, Sequence seq)
        {
            var newPathTest = newPath.GetParent().WithPart(LadderPathPart.Last);
            if (currentPath.Equals(newPathTest))
                return null;

            if (!seq.Elements.Any())
                return null;

            var lastObj = seq.Elements[seq.Elements.Length - 1];

            var maxElPath = model.GetPath(lastObj); //is quatschmark path;
            newPath = newPath.GetNext();
            if (maxElPath.ElementPath.QuickLast() < newPath.ElementPath.QuickLast())
                return newPath.GetParent().WithPart(LadderPathPart.Last);

            // Whenever the sequence's last element is an OutVariable, the sibling returned here is
            // entered to its first child's operand expression.
            if (lastObj is OutVariable)
                return newPath.Descend(0).WithPart(LadderPathPart.OperandExpression);

            return newPath;
        }

        /// <summary>
        /// Initial subfunction of <see cref="InterObjectNav_Horizontal"/> for block input
        /// </summary>
        private ILadderPath InterObjectNav_Horizontal_Block(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection, Sequence seq)
        {
            var newPath = currentPath.WithoutPart();
            if (navDirection == NavigationDirection.Left)
            {
                if (newPath.ElementPath.QuickLast() == 0)
                    newPath = null; //we are on the most left position (first block input)
                else
                    newPath = newPath.GetPrevious();
            }
            else if (navDirection == NavigationDirection.Right)
            {
                var newPathTest = newPath.WithPart(LadderPathPart.Last);
                if (currentPath.Equals(newPathTest))
                    return newPath.GetParent().WithPart(LadderPathPart.BlockInput);

                var lastObj = seq.Elements.QuickLast();
                var maxElPath = model.GetPath(lastObj);
                newPath = newPath.GetNext();
                if (maxElPath.ElementPath.QuickLast() < newPath.ElementPath.QuickLast())
                    newPath = newPath.GetParent().WithPart(LadderPathPart.Last);
            }
            return newPath;
        }

        /// <summary>
        /// Makes a leftward step land on the visible end of the previous element. For parallels it
        /// always uses branch 0: a ParallelClosed gives its last element, and a ParallelOpen gives
        /// its last element or, if that branch is empty, the branch's end marker. An InVariable
        /// gives its first child's operand, and anything else is returned as given.
        /// </summary>
        private ILadderPath GetEndOfSubsequenceIfNeccessary(IIdentificationModel model, ILadderPath startPath)
        {
            // last element might be a subsequence, so we must navigate to its end
            var element = model.GetObject(startPath);
            if (element is ParallelClosed)
            {
                var el = ((ParallelClosed) element).Branches[0].Elements.QuickLast();

                return model.GetPath(el);
            }
            var parallelOpen = element as ParallelOpen;
            if (parallelOpen != null)
            {
                var pSeq = parallelOpen.Branches[0];
                if (pSeq.Elements.Any())
                {
                    var el = pSeq.Elements.QuickLast();
                    return model.GetPath(el);
                }
                return model.GetPath(pSeq).WithPart(LadderPathPart.Last);
            }
            if (element is InVariable)
                return startPath.Descend(0).WithPart(LadderPathPart.OperandExpression);

            return startPath;
        }

        /// <summary>
        /// Subfunction of <see cref="InterObjectNav_HandleParentSequence"/> to determine the new path
        /// </summary>
        /// <returns>new path object</returns>
        private ILadderPath InterObjectNav_Vertical(IIdentificationModel model, ILadderPath currentPath, ILadderPath parentPath, NavigationDirection navDirection, Sequence seq)
        {
            var newPath = parentPath;
            var kindOfSeq = seq.GetKind(model);
            if (kindOfSeq == KindOfSequence.Network)
            {
                newPath = null;
            }
            else if (kindOfSeq == KindOfSequence.ParallelClosedBranch || kindOfSeq == KindOfSequence.ParallelOpenBranch)
                newPath = InterObjectNav_Vertical_Parallels(model, currentPath, parentPath, navDirection);
            else if (kindOfSeq == KindOfSequence.BlockInput)
                newPath = InterObjectNav_Vertical_Blocks(model, parentPath, navDirection);
            return newPath;
        }

        /// <summary>
        /// Subfunction for <see cref="InterObjectNav_Vertical"/> for the parallel case
        /// </summary>
        /// <returns>new path object</returns>
        private ILadderPath InterObjectNav_Vertical_Parallels(IIdentificationModel model, ILadderPath currentPath, ILadderPath parentPath, NavigationDirection navDirection)
        {
            ILadderPath newPath = null;
            if (navDirection == NavigationDirection.Up)
                newPath = parentPath.GetPrevious();
            else if (navDirection == NavigationDirection.Down)
                newPath = parentPath.GetNext();

            ushort maxElementIndex;
            var seq2 = model.GetObject(newPath) as Sequence;
            if (seq2 != null)
            {

                if (seq2.Elements.Any())
                {
                    maxElementIndex = (ushort)Math.Min(seq2.Elements.Length - 1, currentPath.ElementPath.QuickLast());
                    newPath = newPath.Descend(maxElementIndex);
                }
                else //special case cause subsequences cannot be empty
                    newPath = newPath.WithPart(LadderPathPart.Last);
            }

            newPath = MaybeAdaptPathForBlockLike(model, newPath, newPath);
            return newPath;
        }

        /// <summary>
        /// Subfunction of <see cref="InterObjectNav_Vertical"/> for the block case
        /// </summary>
        private ILadderPath InterObjectNav_Vertical_Blocks(IIdentificationModel model, ILadderPath parentPath, NavigationDirection navDirection)
        {
            parentPath = parentPath.GetParent();
            ILadderPath newPath = null;
            if (navDirection == NavigationDirection.Up)
                newPath = parentPath.GetPrevious();
            else if (navDirection == NavigationDirection.Down)
                newPath = parentPath.GetNext();

            newPath = newPath.Descend(0); // Inputs are descended

            ushort maxElementIndex = 0;
            var seq2 = model.GetObject(newPath) as Sequence;
            if (seq2 != null)
            {
                if (!seq2.Elements.Any())
                    return newPath.WithPart(LadderPathPart.Last);

                maxElementIndex = (ushort)(seq2.Elements.Length - 1);
            }

            newPath = newPath.Descend(maxElementIndex);
            newPath = MaybeAdaptPathForBlockLike(model, newPath, newPath);
            return newPath;
        }

        /// <summary>
        /// If we navigate to left from rightmost element or to right from leftmost element we go in the next networkline/networkobject
        /// </summary>
        private ILadderPath InterNetworkNav(IIdentificationModel model, ILadderPath currentPath, NavigationDirection navDirection)
        {
            var ldPath = new LadderPath(string.Empty);
            var nw = model.GetObject(currentPath.WithoutPart()) as Network;
            if (nw == null)
                return null;
            var ldm = model.GetObject(ldPath) as LadderDataModel;
            if (ldm == null)
                return null;

            var index = Array.FindIndex(ldm.Networks, n => n.Id == nw.Id);
            var newIndex = index;
            if (navDirection == NavigationDirection.Down)
            {
                newIndex = index + 1;
                if (newIndex >= ldm.Networks.Length)
                    return ldPath.WithPart(LadderPathPart.Last);
            }
            else if (navDirection == NavigationDirection.Up)
                newIndex = Math.Max(0, index - 1);
            else if (navDirection == NavigationDirection.Right && !nw.Sequence.Elements.Any())
                return model.GetPath(nw.Sequence).WithPart(LadderPathPart.Last);

            return model.GetPath(ldm.Networks[newIndex]);
        }

        #endregion

        /// <summary>
        /// Keys depend on ILadderPath equality and hashing. An entry registered for a part-less
        /// element path also answers lookups for that element's parts through the fallback in
        /// GetPathOfNextNavigationElement.
        /// </summary>
        private readonly Dictionary<ILadderPath, PathNavigationItem> _pathNavigationDict = new Dictionary<ILadderPath, PathNavigationItem>();
    }
}
