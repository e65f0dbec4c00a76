/*
 * Carries out editor modification commands on a ladder data model. It returns a deferred promise
 * that, when invoked, yields a new data model, a rebuilt identification model and the paths to
 * select afterwards. Most commands first check the editor state and run their visitor or text
 * change as a dry run. They return null when the command cannot apply, so a non-null promise means
 * the action is available. The promise then repeats the work for real, passing each step's data
 * model and freshly built identification model to the next step. Several commands build an
 * EditorState with a different selection and hand it to ChangeTextOperation,
 * RemoveBlockPinOperation or SetOutputConnectionOperation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification.Visitors;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Operations
{
    /// <summary>
    /// The class has no fields; all state travels in the EditorState argument and in the locals
    /// captured by the returned promise closures.
    /// </summary>
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)",
        Justification = "Rule does not make sense for a class implementing a visitor pattern.")]
    internal static class ExecuteCommandOperation
    {
        /// <summary>
        /// Executes the given command with the given modification action.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="editorState">The current state of editor.</param>
        /// <param name="args">Additional arguments.</param>
        /// <returns>The promise for the modification.</returns>
        public static ModificationPromise ExecuteCommand(ModificationCommand command, EditorState editorState, string[] args)
        {
            // Only editorState is checked here; args may be null and is checked only by the
            // link-via-variable path, which treats null as "not applicable".
            ExceptionUtil.VerifyNotNull(editorState, nameof(editorState));

            switch (command)
            {
                // Both branch commands share one precondition check, and a failed check yields
                // null rather than an exception.
                case ModificationCommand.OpenBranch:
                case ModificationCommand.CloseBranch:
                    if (!CanExecuteBranchCommand(editorState))
                        return null;
                    return ExecuteBranchCommand(command, editorState);
                case ModificationCommand.UpdateParameters:
                    return ExecuteUpdateParamsCommand(editorState);
                case ModificationCommand.RemoveUnusedFBCallParameters:
                    return ExecuteRemoveUnusedFBCallParametersCommand(editorState);
                case ModificationCommand.LinkViaVariable:
                    return ExecuteCreateConnectionVariableCommand(editorState, args);
                case ModificationCommand.SetOutputConnection:
                    return SetOutputConnectionOperation.SetOutputConnection(editorState);
                // Any command not listed above goes through the generic visitor path, which can
                // throw when a selected path is unknown to the identification model.
                default:
                    return ExecuteModificationCommand(command, editorState);
            }
        }
        #region CreateConnectionVariable

        /// <summary>
        /// Needs exactly one in-variable and one out-variable, selected in either order within one
        /// network, plus exactly one text argument. It renames both operands to that text through
        /// two ChangeText steps, where the second step is built on the first step's result.
        /// </summary>
        private static ModificationPromise ExecuteCreateConnectionVariableCommand(EditorState editorState, string[] args)
        {
            // Check arguments.
            if (editorState.Selection.Length != 2)
                return null;
            // The single argument is the new variable text; a missing array or any other argument
            // count makes the command unavailable.
            if (args == null || args.Length != 1)
                return null;

            IIdentificationModel identificationModel = editorState.IdentificationModel;

            ILadderPath path0 = editorState.Selection[0];
            ILadderPath path1 = editorState.Selection[1];

            // Check that both paths are within the same network.
            if (path1?.NetworkId != path0?.NetworkId)
                return null;

            // Check that both paths point to in/outvariables and the classes are correct.
            InVariable inVariable = null;
            OutVariable outVariable = null;
            // A failing lookup is treated like a wrong selection, and the command becomes
            // unavailable.
            try
            {
                // The second object is classified first and the first object second, so when both
                // are the same kind the first one overwrites the slot and the other slot stays
                // null. For example, two InVariables leave outVariable null and the method returns
                // null below.
                object obj1 = identificationModel.GetObject(path1); // Selected 2nd
                object obj0 = identificationModel.GetObject(path0); // Selected 1st

                // Check first the second object.
                if (obj1 is InVariable invar1)
                    inVariable = invar1;
                else if (obj1 is OutVariable outvar1)
                    outVariable = outvar1;
                else
                    return null;

                // Then the first object.
                if (obj0 is InVariable invar0)
                    inVariable = invar0;
                else if (obj0 is OutVariable outvar0)
                    outVariable = outvar0;
                else
                    return null;
            }
            catch
            {
                // Any exception from GetObject is swallowed and reported as "command not
                // available".
                return null;
            }

            // This catches the case where both selections are of the same kind.
            if (inVariable == null || outVariable == null)
                return null;

            // The args string is the text which was entered in the dialog.
            string textToApply = args[0];

            // The first change text operation changes the outvariable into the same text.
            List<ILadderPath> affectedPathsStep1 = new List<ILadderPath>();
            // The OperandExpression part directs ChangeText at the operand's expression text
            // rather than at the element as a whole.
            affectedPathsStep1.Add(identificationModel.GetPath(
                outVariable.Operand).WithPart(LadderPathPart.OperandExpression));

            // Only the selection is replaced; the data model, identification model, locus and drop
            // path stay those of the incoming state.
            EditorState editorState1 = new EditorState(
                editorState.DataModel,
                editorState.IdentificationModel,
                editorState.Locus,
                affectedPathsStep1.ToArray(),
                editorState.DropPath);

            // A null promise from ChangeText means the text cannot be applied to the out-variable,
            // so no part of the command is offered.
            ModificationPromise firstModification = ChangeTextOperation.ChangeText(textToApply, editorState1);

            if (firstModification == null)
                return null;

            // The second change text operation changes the invariable into the same text.
            List<ILadderPath> affectedPathsStep2 = new List<ILadderPath>();
            // This path is resolved through the original identification model and then used in a
            // state built on step one's models.
            affectedPathsStep2.Add(identificationModel.GetPath(
                inVariable.Operand).WithPart(LadderPathPart.OperandExpression));

            // Invoking the first promise here runs step one while the command is being prepared,
            // not when the returned promise is called. Its data model and identification model are
            // needed to construct the second step's state.
            ModificationResult step1Result = firstModification(); // Promise will be complete. Use step1Result to construct next EditorState.

            EditorState editorState2 = new EditorState(
                step1Result.DataModel,
                step1Result.IdentificationModel,
                editorState.Locus,
                affectedPathsStep2.ToArray(),
                editorState.DropPath);

            // The second change runs against the model that already contains the renamed
            // out-variable.
            ModificationPromise secondModification = ChangeTextOperation.ChangeText(textToApply, editorState2);

            if (secondModification == null)
                return null;

            // The combined modification hands back the result from the second modification.
            return new ModificationPromise(() => {

                // Only the second promise is run when the combined promise is called; its result
                // already contains both changes.
                ModificationResult secondModResult = secondModification();

                return new ModificationResult(
                    secondModResult.DataModel,
                    secondModResult.IdentificationModel,
                    editorState.Selection); // The original selection was when the ctx menu was opened.
            });
        }

        #endregion

        #region ModificationCommand

        /// <summary>
        /// Generic path: every selected path is dry-run against the original models. The command is
        /// offered when at least one dry run succeeds, and the promise later applies all paths in
        /// the same sorted order.
        /// </summary>
        private static ModificationPromise ExecuteModificationCommand(
            ModificationCommand command, EditorState editorState)
        {
            if (!CanExecuteModificationCommand(editorState))
                return null;

            LadderDataModel dataModel = editorState.DataModel;
            IIdentificationModel identificationModel = editorState.IdentificationModel;

            // Sorting with LadderPathComparer fixes the order, so the dry run and the real run
            // visit paths identically, each real change building on the previous one.
            ILadderPath[] orderedSelection = editorState.Selection.OrderBy(path => path, LadderPathComparer.Instance).ToArray();

            ExecuteCommandVisitor performingVisitor = null;
            // The dry runs do not alter dataModel or identificationModel, because
            // ExecuteForSingleElement never assigns its ref arguments. Every dry run therefore
            // sees the unmodified model.
            foreach (ILadderPath path in orderedSelection)
            {
                ExecuteCommandVisitor dryRunVisitor = ExecuteForSingleElement(path, ref dataModel, ref identificationModel,
                    out ILadderPath affectedPath, command, dryRun: true);

                // Only whether some visitor succeeded matters; the last successful dry-run visitor
                // is kept purely as that flag.
                if (dryRunVisitor.Success)
                    performingVisitor = dryRunVisitor;
            }

            if (performingVisitor == null)
                return null;

            // The closure reassigns the captured dataModel and identificationModel locals as it
            // goes, so each path is applied to the model left by the previous successful path.
            return () =>
            {
                HashSet<ILadderPath> affectedSequences = new HashSet<ILadderPath>();
                foreach (ILadderPath path in orderedSelection)
                {
                    // Paths that fail in the real run are skipped without aborting the others.
                    ExecuteCommandVisitor executingVisitor = ExecuteForSingleElement(path, ref dataModel,
                        ref identificationModel, out ILadderPath affectedPath, command, dryRun: false);

                    ExceptionUtil.VerifyNotNull(executingVisitor, nameof(performingVisitor));

                    if (!executingVisitor.Success)
                        continue;

                    dataModel = executingVisitor.Result;

                    // The identification model is rebuilt after each change so that the next path
                    // is resolved against the current model.
                    identificationModel = LadderServices.Identification.CreateIdentificationModel(
                        executingVisitor.Result);

                    // The set drops duplicates: two selected parts of the same element add one
                    // element path. affectedPath is always the input path, so this is the selected
                    // path without its part.
                    affectedSequences.Add(affectedPath.WithoutPart());
                }

                // If no path succeeds in the real run, the result holds the unchanged models and
                // an empty affected list.
                return new ModificationResult(dataModel, identificationModel, affectedSequences.ToArray());
            };
        }

        /// <summary>
        /// Runs one ExecuteCommandVisitor over the whole data model for the given path. The caller
        /// reads the visitor's Success and Result, and the ref models are passed through unchanged.
        /// </summary>
        private static ExecuteCommandVisitor ExecuteForSingleElement(ILadderPath path,
            ref LadderDataModel dataModel, ref IIdentificationModel identificationModel, out ILadderPath affectedPath,
            ModificationCommand command, bool dryRun)
        {
            ExecuteCommandVisitor performingVisitor = new ExecuteCommandVisitor(identificationModel, path,
                command, LadderServices.Visitor, dryRun);
            LadderServices.Visitor.AcceptVisitor(performingVisitor, dataModel);
            affectedPath = path;
            return performingVisitor;
        }

        /// <summary>
        /// Returns false on an empty selection, throws InvalidOperationException if any selected
        /// path resolves to no object, and otherwise returns true when at least one selected object
        /// is selectable.
        /// </summary>
        private static bool CanExecuteModificationCommand(EditorState editorState)
        {
            if (!editorState.Selection.Any())
                return false;

            ILadderPath nonExistingPath = editorState.Selection.FirstOrDefault(path => editorState
                .IdentificationModel.GetObject(path) == null);

            if (nonExistingPath != null)
                throw new InvalidOperationException(
                    $"Path {nonExistingPath} does not exist in the identification model.");

            // The double negation equals "any selected object is selectable". For example, a
            // selection of a Sequence and a Coil returns true because of the Coil.
            return !editorState.Selection.All(path => !IsSelectable(
                editorState.IdentificationModel.GetObject(path)));
        }

        /// <summary>
        /// Lists the object types the generic command path accepts; null and any other type give
        /// false.
        /// </summary>
        private static bool IsSelectable(object obj)
        {
            return obj is Network || obj is Contact || obj is Coil
                   || obj is Jump || obj is Return
                   || obj is InVariable || obj is OutVariable
                   || obj is Block || obj is StructuredTextBlock
                   || obj is Input || obj is Output;
        }
        #endregion
        #region UpdateParams

        /// <summary>
        /// Points every selected path at its block's type text, which is set again so that the
        /// pins are rebuilt from the prototype. The later normalization branch is always taken.
        /// </summary>
        private static ModificationPromise ExecuteUpdateParamsCommand(EditorState editorState)
        {
            // An empty selection yields null before any paths are rewritten.
            if (editorState.Selection.Length < 1)
            {
                return null;
            }

            List<ILadderPath> pathsToUpdate = new List<ILadderPath>();
            foreach (ILadderPath path in editorState.Selection)
            {
                // Every path is reduced to its element and pointed at the BlockType part;
                // duplicates are kept, so one block selected twice is processed twice.
                pathsToUpdate.Add(path.WithoutPart().WithPart(LadderPathPart.BlockType));
            }

            EditorState newEditorState = new EditorState(
                editorState.DataModel,
                editorState.IdentificationModel,
                editorState.Locus,
                pathsToUpdate.ToArray(),
                editorState.DropPath);

            return ExecuteUpdateParams(newEditorState);
        }

        private static ModificationPromise ExecuteUpdateParams(EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(editorState, nameof(editorState));

            LadderDataModel dataModel = editorState.DataModel;
            IIdentificationModel identificationModel = editorState.IdentificationModel;

            // All selected paths must pass a dry run against the unmodified model, or nothing is
            // offered.
            if (!ExecuteUpdateParams_ConstraintsAndDryRun(editorState, dataModel, identificationModel))
                return null;

            return () =>
            {
                // The dry run guarantees at least one selected path, so result is set in the first
                // iteration unless the block lookup below fails.
                ModificationResult result = null;
                List<ILadderPath> affectedTopLevelElements = new List<ILadderPath>();
                List<Dictionary<ILadderPath, ILadderPath>> previousPathMaps = new List<Dictionary<ILadderPath, ILadderPath>>();
                // Selected paths refer to the original model, while normalization after each block
                // may move elements, so earlier path maps are applied before each use.
                foreach (ILadderPath path in editorState.Selection)
                {
                    // The block is looked up in the original model with the unmapped path, and its
                    // BlockType becomes the text to write. A missing block makes the promise
                    // return null.
                    Block block = editorState.IdentificationModel.GetObject(path.WithoutPart()) as Block;
                    if (block == null)
                        return null;

                    ILadderPath modifiedPath = path;
                    // The maps are applied in the order they were produced. If the first block's
                    // normalization maps element path A to B, a later selection on A is rewritten
                    // to B and keeps its own part.
                    foreach (Dictionary<ILadderPath, ILadderPath> previousPathMap in previousPathMaps)
                    {
                        if (previousPathMap.TryGetValue(modifiedPath.WithoutPart(), out ILadderPath mappedPath))
                            modifiedPath = mappedPath.WithoutPart().WithPart(path.Part);
                    }

                    // The block's current type text is written back unchanged; the visitor is
                    // relied on to rebuild the block from that text.
                    ChangeTextVisitor changeTextVisitor = new ChangeTextVisitor(identificationModel, modifiedPath,
                        block.BlockType, LadderServices.Visitor, editorState.Locus, dryRun: false);

                    LadderServices.Visitor.AcceptVisitor(changeTextVisitor, dataModel);
                    // These asserts run only in debug builds; release builds rely on the earlier
                    // dry run for success.
                    Debug.Assert(changeTextVisitor.Success);

                    //come here means the change text visitor work ok
                    LadderDataModel newDataModel = changeTextVisitor.Result;
                    Debug.Assert(newDataModel != null);

                    Dictionary<ILadderPath, ILadderPath> oldToNewPathsMap = null;
                    // Normalize gets the modified path and may return a map from old to new
                    // element paths, which is stored for later iterations.
                    if (modifiedPath.Part == LadderPathPart.BlockType)
                    {
                        newDataModel = LadderServices.Normalization.Normalize(newDataModel, modifiedPath,
                            out int[] affectedNetworkIdx, out oldToNewPathsMap);
                        if (oldToNewPathsMap != null)
                            previousPathMaps.Add(oldToNewPathsMap);
                    }

                    // The reported element uses its normalized location when the map contains it,
                    // and otherwise the unmapped element path.
                    if (oldToNewPathsMap != null
                        && oldToNewPathsMap.TryGetValue(modifiedPath.WithoutPart(), out ILadderPath newPath))
                    {
                        affectedTopLevelElements.Add(newPath);
                    }
                    else
                    {
                        affectedTopLevelElements.Add(modifiedPath.WithoutPart());
                    }

                    IIdentificationModel newIdentificationModel = LadderServices.Identification
                        .CreateIdentificationModel(newDataModel);

                    // result is replaced on every iteration, so the final one carries the last
                    // model and every affected element gathered so far.
                    result = new ModificationResult(newDataModel, newIdentificationModel,
                        affectedTopLevelElements.ToArray());

                    // The next selected path is changed on top of this iteration's normalized
                    // model.
                    dataModel = newDataModel;
                    identificationModel = newIdentificationModel;
                }

                return result;
            };
        }

        /// <summary>
        /// Each path is dry-run separately against the same unmodified model. Changes are not
        /// chained here, unlike in the real run.
        /// </summary>
        private static bool ExecuteUpdateParams_ConstraintsAndDryRun(EditorState editorState, LadderDataModel dataModel, IIdentificationModel identificationModel)
        {
            if (editorState.Selection.Length < 1)
                return false;

            foreach (ILadderPath path in editorState.Selection)
            {
                Block block = editorState.IdentificationModel.GetObject(path.WithoutPart()) as Block;

                if (block == null)
                    return false;

                // Dry run.
                ChangeTextVisitor dryRunVisitor = new ChangeTextVisitor(identificationModel, path, block.BlockType,
                    LadderServices.Visitor, editorState.Locus, dryRun: true);
                LadderServices.Visitor.AcceptVisitor(dryRunVisitor, dataModel);

                if (!dryRunVisitor.Success)
                    return false;
            }
            return true;
        }
        #endregion
        #region RemoveUnusedFBCallParameters

        // This method removes from the selected block call:
        // 1: an unused input (no sequence or an empty in- or outvariable; for the main input
        //    the element in front of the block decides),
        // 2: an unused output (an empty outvariable; for the main output the element
        //    behind the block decides).
        // The main input and output indexes are determined via the block extensions.
        // Operator calls are not changed.

        private static ModificationPromise ExecuteRemoveUnusedFBCallParametersCommand(EditorState editorState)
        {
            // Works on exactly one selected block call; any other selection count yields null.
            if (editorState.Selection.Length != 1)
                return null;

            ILadderPath selectedBlockPath = editorState.Selection[0];
            IIdentificationModel identModel = editorState.IdentificationModel;

            Block block = identModel.GetObject(selectedBlockPath) as Block;

            if (block == null)
                return null;

            List<ILadderPath> pathsToDelete = new List<ILadderPath>();

            // Blocks whose type has operator information are left alone, and the command is not
            // offered for them.
            if (LadderServices.SymbolInformation.GetOperatorInformation(block.BlockType) != null)
                return null;

            // Either index may be null; the pin at that index then follows only the generic rules
            // in the per-pin checks.
            int? blockMainInputIndex = BlockExtensions.GetMainInputIndex(block);
            int? blockMainOutputIndex = BlockExtensions.GetMainOutputIndex(block);

            // When block.En is true, input 0 is skipped and never considered for deletion; for
            // example, inputs 0 to 3 with En set are checked from 1 to 3.
            int inputStartindex = block.En ? 1 : 0;
            CheckInputs(selectedBlockPath, identModel, block, pathsToDelete, blockMainInputIndex, inputStartindex);

            // The same skip applies to output 0 when block.Eno is true.
            int outputStartindex = block.Eno ? 1 : 0;
            CheckOutputs(selectedBlockPath, identModel, block, pathsToDelete, blockMainOutputIndex, outputStartindex);

            // The selection becomes the list of pins to delete, possibly empty, and RemoveBlockPin
            // produces the promise from it.
            EditorState newEditorState = new EditorState(
                editorState.DataModel,
                editorState.IdentificationModel,
                editorState.Locus,
                pathsToDelete.ToArray(),
                editorState.DropPath);

            return RemoveBlockPinOperation.RemoveBlockPin(newEditorState);
        }

        private static void CheckInputs(ILadderPath selectedBlockPath, IIdentificationModel identModel, Block block,
            List<ILadderPath> pathsToDelete,
            int? blockMainInputIndex, int inputStartindex)
        {
            for (int i = inputStartindex; i < block.Inputs.Length; i++)
            {
                Input currentInput = block.Inputs[i];
                CheckSingleInput(selectedBlockPath, identModel, pathsToDelete, blockMainInputIndex, i, currentInput);
            }
        }

        /// <summary>
        /// Marks an input for deletion when its sequence is empty, or when it is simple and starts
        /// with an empty in- or out-variable. For the main input, the element in front of the block
        /// decides instead.
        /// </summary>
        private static void CheckSingleInput(ILadderPath selectedBlockPath, IIdentificationModel identModel,
            List<ILadderPath> pathsToDelete,
            int? blockMainInputIndex, int currentindex, Input currentInput)
        {
            bool deletedCondition = false;
            // Input has no sequence -> to delete
            if (currentInput.Sequence.Elements.Length == 0)
                deletedCondition = true;
            // Input with an empty inoutvariables -> to delete
            else if (currentInput.IsSimple())
            {
                // Only the first element of a simple input's sequence is inspected.
                ILadderPath sequencePath = identModel.GetPath(currentInput.Sequence.Elements[0]);
                if (IsInOrOutvarWithEmptyOperand(identModel.GetObject(sequencePath)))
                    deletedCondition = true;
            }
            // Case assigned input = empty in or outvariable -> to delete
            if (blockMainInputIndex.HasValue && currentindex == blockMainInputIndex.Value)
            {
                // This decision overrides the earlier one. A main input with an empty sequence is
                // still kept when the previous element is, for example, a Contact, since that is
                // neither null, an empty variable nor a block-input sequence.
                ILadderPath prevPath = selectedBlockPath.GetPrevious();
                object prevObj = identModel.GetObject(prevPath);
                if (IsInOrOutvarWithEmptyOperand(prevObj))
                    deletedCondition = true;
                else
                    // Case nothing or a sequence of a non-boolean kind in front of the block input -> to delete, otherwise keep
                    deletedCondition = prevObj == null
                        || prevObj is Sequence sequence && sequence.GetKind(identModel) == KindOfSequence.BlockInput;
            }

            if (deletedCondition)
            {
                // Inputs without a path in the identification model are not added.
                ILadderPath pathToAdd = identModel.GetPath(currentInput);
                if (pathToAdd != null)
                    pathsToDelete.Add(pathToAdd);
            }
        }

        private static void CheckOutputs(ILadderPath selectedBlockPath, IIdentificationModel identModel, Block block,
            List<ILadderPath> pathsToDelete,
            int? blockMainOutputIndex, int outputStartindex)
        {
            for (int i = outputStartindex; i < block.Outputs.Length; i++)
            {
                Output currentOutput = block.Outputs[i];
                CheckSingleOutput(selectedBlockPath, identModel, pathsToDelete, blockMainOutputIndex, i, currentOutput);
            }
        }

        /// <summary>
        /// Marks an output for deletion when its OutVariable is empty. For the main output, the
        /// element behind the block decides instead: nothing there, or an empty OutVariable.
        /// </summary>
        private static void CheckSingleOutput(ILadderPath selectedBlockPath, IIdentificationModel identModel,
            List<ILadderPath> pathsToDelete,
            int? blockMainOutputIndex, int currentIndex, Output currentOutput)
        {
            bool deletedCondition = false;

            // Case Output empty invar -> to delete
            if (currentOutput != null && IsInOrOutvarWithEmptyOperand(currentOutput.OutVariable))
                deletedCondition = true;

            // Case assigned output empty outvar or no next element -> to delete, otherwise keep
            if (blockMainOutputIndex.HasValue && currentIndex == blockMainOutputIndex.Value)
            {
                ILadderPath nextPath = selectedBlockPath.GetNext();
                object nextObj = identModel.GetObject(nextPath);
                // This replaces the earlier result; for example, a Coil after the block keeps the
                // main output even if its own OutVariable is empty.
                deletedCondition = nextObj == null
                    || nextObj is OutVariable outVar && IsInOrOutvarWithEmptyOperand(outVar);
            }
            if (deletedCondition)
            {
                // Outputs without a path in the identification model are not added.
                ILadderPath pathToAdd = identModel.GetPath(currentOutput);
                if (pathToAdd != null)
                    pathsToDelete.Add(pathToAdd);
            }
        }

        /// <summary>
        /// Returns true only for an InVariable or OutVariable whose operand expression is the empty
        /// string or the literal "???". Null and any other type give false.
        /// </summary>
        private static bool IsInOrOutvarWithEmptyOperand(object inOutVar)
        {
            // Cases empty or non-existent target variable
            if (inOutVar == null) return false;
            if (inOutVar is InVariable inVar)
                return inVar.Operand.Expression == string.Empty || inVar.Operand.Expression == "???";
            else
                return inOutVar is OutVariable outVar
                       && (outVar.Operand.Expression == string.Empty || outVar.Operand.Expression == "???");
        }
        #endregion
        #region Branch

        /// <summary>
        /// The first selected path is the source and the drop path the target. A factory builds the
        /// open- or close-branch visitor, so the same setup serves both the dry run and the real
        /// run.
        /// </summary>
        private static ModificationPromise ExecuteBranchCommand(
            ModificationCommand command, EditorState editorState)
        {
            LadderDataModel dataModel = editorState.DataModel;
            IIdentificationModel identificationModel = editorState.IdentificationModel;
            ILadderPath targetPath = editorState.DropPath;
            ILadderPath sourcePath = editorState.Selection.FirstOrDefault();

            // The factory assigns the captured dataModel, identificationModel, sourcePath and
            // targetPath. After the dry-run call, those locals already hold the sequentialized
            // model and remapped paths that the later visits use.
            Func<bool, ExecuteBranchCommandVisitorBase> createVisitorFunc = (dryRun) =>
            {
                if (command == ModificationCommand.CloseBranch)
                {
                    // Instead of closing the source network itself we close it in the context of its owner,
                    // i.e. the parallel started in a previous network. This allows us to make use of the
                    // sequentialization's capabilities to merge these networks.
                    Network sourceNetwork = identificationModel.GetObject(new LadderPath(sourcePath.NetworkId))
                        as Network;

                    // Sequentializing is limited to the source network; replacedObjects maps
                    // original objects to their replacements so the paths can be traced
                    // afterwards.
                    LadderDataModel sequentialized = LadderServices.Sequentializing.Sequentialize(
                        dataModel, out bool success, out Dictionary<object, object> replacedObjects,
                        new List<Network> { sourceNetwork });

                    // If sequentializing fails, the close visitor is built on the unchanged model
                    // and paths.
                    if (success)
                    {
                        IIdentificationModel afterSequentialized = LadderServices.Identification
                            .CreateIdentificationModel(sequentialized);

                        targetPath = GetNewPath(targetPath, identificationModel, afterSequentialized, replacedObjects);
                        sourcePath = GetNewPath(sourcePath, identificationModel, afterSequentialized, replacedObjects);

                        dataModel = sequentialized;
                        identificationModel = afterSequentialized;
                        // A source or target that cannot be traced into the sequentialized model
                        // makes the factory return null.
                        if (sourcePath == null || targetPath == null)
                        {
                            return null;
                        }
                    }
                    return new ExecuteCloseBranchCommandVisitor(identificationModel, sourcePath, targetPath, LadderServices.Visitor, dryRun);
                }

                Debug.Assert(command == ModificationCommand.OpenBranch);
                return new ExecuteOpenBranchCommandVisitor(identificationModel, sourcePath, targetPath, LadderServices.Visitor, dryRun);
            };

            // Start with a dry run.
            ExecuteBranchCommandVisitorBase dryRunVisitor = createVisitorFunc(true);
            // A null visitor means the paths could not be remapped, so the command is not offered.
            if (dryRunVisitor == null)
                return null;

            LadderServices.Visitor.AcceptVisitor(dryRunVisitor, dataModel);

            if (!dryRunVisitor.Success)
                return null;

            return () =>
            {
                // The factory runs again; for a close command this sequentializes the model
                // already captured from the dry-run call.
                ExecuteBranchCommandVisitorBase executingVisitor = createVisitorFunc(false);
                LadderServices.Visitor.AcceptVisitor(executingVisitor, dataModel);

                Debug.Assert(executingVisitor.Success);

                LadderDataModel newDataModel = executingVisitor.Result;
                Debug.Assert(newDataModel != null);

                // The affected parallel is used to determine the new ladder paths 
                // of affected elements which should be getting selected after the modification is done. 
                ILadderElement originalParallelElement = executingVisitor.AffectedParallel;

                // The ladder path is determined via the identification model.
                ILadderPath originalParallelPath = LadderServices.Identification.CreateIdentificationModel(newDataModel)
                    .GetPath(originalParallelElement);

                // 1. Normalize to get rid of possible empty networks.
                newDataModel = LadderServices.Normalization.Normalize(newDataModel, targetPath, out int[] affectedNetworkIndices,
                    out Dictionary<ILadderPath, ILadderPath> oldToNewPaths);

                // 2. Create identification model for the normalized data model.
                IIdentificationModel newIdentificationModel = LadderServices.Identification
                    .CreateIdentificationModel(newDataModel);

                // 3. The affected paths are determined via the new idenification model. 

                // If a closing branch operation is going to be executed then the back wire of the closing branch
                // gets selected, which means both affected paths, parallel closed and open parallel branch (via visitor).
                ILadderElement newParallel = newIdentificationModel.GetObject(originalParallelPath) as ILadderElement;

                // The selection after a close differs from that after an open, so the affected
                // paths are computed per command.
                ILadderPath[] affectedPaths;
                if (command == ModificationCommand.CloseBranch)
                {
                    // Selects the branches of the closed parallel whose indexes the visitor
                    // reported, looked up at the parallel's path after normalization.
                    affectedPaths = GetPathsOfParallel(newParallel, executingVisitor.AffectedIndices, newIdentificationModel);
                }
                else
                {
                    // An open command selects the visitor's items that still have a path after
                    // normalization.
                    affectedPaths = CalculateAffectedPaths(executingVisitor, newIdentificationModel);
                }

                return new ModificationResult(newDataModel, newIdentificationModel, affectedPaths);
            };
        }


        /// <summary>
        /// Traces a path from the old model to the new one by element identity. It falls back to
        /// the replacement object when the element itself is gone, and keeps the original part. It
        /// returns null when neither object has a path.
        /// </summary>
        private static ILadderPath GetNewPath(
            ILadderPath oldPath,
            IIdentificationModel oldIdentificationModel,
            IIdentificationModel newIdentificationModel,
            Dictionary<object, object> replacedObjects)
        {
            // The part is removed for the lookup, so the element, not a sub-part, is traced.
            object element = oldIdentificationModel.GetObject(oldPath.WithoutPart());

            LadderPathPart pathPart = oldPath.Part;

            ILadderPath newPath = newIdentificationModel.GetPath(element);
            if (newPath == null && replacedObjects.
                TryGetValue(element, out object newElement))
            {
                newPath = newIdentificationModel.GetPath(newElement);
                Debug.Assert(newElement != null);
            }


            if (newPath == null)
            {
                return null;
            }

            // The new network and element path are combined with the old part; for example, a path
            // to an element's operand keeps that part after the element moves.
            return new LadderPath(newPath.NetworkId, newPath.ElementPath, pathPart);
        }


        /// <summary>
        /// Requires a selection and a real drop path, and rejects drops onto a block Input or
        /// Output.
        /// </summary>
        private static bool CanExecuteBranchCommand(EditorState editorState)
        {
            // Closing or opening parallel branches is only allowed when a connecting element gets selected.
            if (!editorState.Selection.Any())
                return false;

            // object.Equals also copes with a null DropPath on either side.
            if (object.Equals(editorState.DropPath, EditorState.NoDropPath))
                return false;

            // Opening or closing parallel branches at block inputs or outputs is not allowed.
            object obj = editorState.IdentificationModel.GetObject(editorState.DropPath.WithoutPart());

            if (obj is Input || obj is Output)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Items that no longer have a path in the new model are left out of the selection.
        /// </summary>
        private static ILadderPath[] CalculateAffectedPaths(ExecuteBranchCommandVisitorBase branchVisitor,
            IIdentificationModel newIdentificationModel)
        {
            return branchVisitor.LadderItemsToSelect.Select(newIdentificationModel.GetPath).Where(
                path => path != null).ToArray();
        }

        /// <summary>
        /// Returns the paths of the branches whose indexes appear in indices. With three branches
        /// and indices {0, 2}, branches 0 and 2 are returned. Null or any element other than
        /// ParallelClosed gives an empty array.
        /// </summary>
        private static ILadderPath[] GetPathsOfParallel(ILadderElement ladderElement,
            int[] indices, IIdentificationModel newIdentificationModel)
        {
            if (ladderElement == null)
                return Array.Empty<ILadderPath>();

            List<ILadderPath> paths = new List<ILadderPath>();
            if (ladderElement is ParallelClosed parallel)
            {
                for (int branchIndex = 0; branchIndex < parallel.Branches.Length; branchIndex++)
                {
                    if (indices.Contains(branchIndex))
                    {
                        Sequence sequence = parallel.Branches[branchIndex];
                        paths.Add(newIdentificationModel.GetPath(sequence));
                    }
                }
            }
            return paths.ToArray();
        }

        #endregion
    }
}
