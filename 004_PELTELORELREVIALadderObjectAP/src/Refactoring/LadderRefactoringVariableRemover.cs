/*
 * Removes a variable's references from ladder blocks during refactoring. PrepareOperations turns
 * the cross-reference dictionary into an ordered list of remove operations. PerformOperation then
 * splits that list into block pins to delete and text spans to overwrite. It applies all text
 * changes in one batch, then removes the pins in a second batch, building the editor state again
 * from the updated models in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification;
using PELTELOR.ElreVia.Refactoring;

namespace PELTELOR.ELREVIA.LadderObjectAP.Refactoring
{
    internal class LadderRefactoringVariableRemover : AbstractLadderRefactorer
    {
        public LadderRefactoringVariableRemover(LadderDataModel dataModel, IIdentificationModel identificationModel,
            Locus locus) : base(dataModel, identificationModel, locus)
        {
        }

        public override void PerformOperation(IDictionary<long, PELTELOR.ElreVia.Refactoring.ICrossRefCollection> dict)
        {
            List<PathOperation> inputsToRemove = PrepareOperations(dict);

            ModificationPromise operation;

            List<ILadderPath> pinsToRemove = new List<ILadderPath>();
            List<ChangeTextsParameters> changeFuncTexts = new List<ChangeTextsParameters>();

            EditorState state;
            foreach (PathOperation op in inputsToRemove)
            {
                ILadderPath path = op.Path;
                object obj = IdentificationModel.GetObject(path);
                // Pins go to pin removal, which takes inputs and outputs only; every other
                // reference has its text replaced.
                if (obj is Input || obj is Output)
                {
                    pinsToRemove.Add(path);
                }
                else
                {
                    if (obj is Operand)
                    {
                        // For an operand, the text change targets its expression part.
                        path = path.WithPart(LadderPathPart.OperandExpression);
                    }
                    // The span given by the node's offset and length is overwritten with the
                    // placeholder text "_REFACTOR_".
                    changeFuncTexts.Add(new ChangeTextsParameters(path, "_REFACTOR_", op.Node.PositionOffset, op.Node.Length));
                }
            }

            // Text changes run before pin removal; the pin state is built afterwards from the
            // models that ExecuteAndUpdateModels has just replaced.
            if (changeFuncTexts.Any())
            {
                ILadderPath[] paths;
                string[] newFuncNames;
                int[] newFuncNameOffsets, newFuncNameLengths;
                ChangeTextsParameters.GetArrays(changeFuncTexts, out paths, out newFuncNames, out newFuncNameOffsets,
                    out newFuncNameLengths);
                state = new EditorState(DataModel, IdentificationModel, _locus, paths, null);
                operation = APEnvironment.Modification.ChangeTexts(newFuncNames, newFuncNameOffsets, newFuncNameLengths, state);
                ExecuteAndUpdateModels(operation);
            }

            if (pinsToRemove.Any())
            {
                state = new EditorState(DataModel, IdentificationModel, _locus, pinsToRemove.ToArray(), null);
                operation = APEnvironment.Modification.RemoveBlockPin(state);
                ExecuteAndUpdateModels(operation);
            }
        }

        private List<PathOperation> PrepareOperations(IDictionary<long, ICrossRefCollection> dict)
        {
            // Keys are position ids; ids that no longer resolve to an object are dropped before
            // sorting.
            List<object> objects = dict.Keys.Where(o => IdentificationModel.GetObject(o) != null)
                .Select(e => IdentificationModel.GetObject(e)).ToList();

            InputsToRemoveComparer comparer = new InputsToRemoveComparer(IdentificationModel);
            // Objects are ordered by their ladder path, so the operations come out in path order.
            objects.Sort(comparer);

            List<PathOperation> inpToRem = new List<PathOperation>();

            foreach (object obj in objects)
            {
                // The resolved object's position id is used to find its collection again, so it
                // has to equal the dictionary key it came from.
                ICrossRefCollection nodeDict = dict[IdentificationModel.GetPositionId(obj)];
                List<PELTELOR.ElreVia.LanguageModelUtilities.ICrossReferenceNode> nodes = nodeDict.ToList();
                // Sorting by descending offset lists each object's spans from the end of its text
                // backwards; replacing them back to front keeps earlier offsets valid when a
                // replacement changes the length. Offsets 4 and 20 come out as 20, then 4.
                nodes.Sort((n1, n2) => n2.PositionOffset.CompareTo(n1.PositionOffset));
                foreach (PELTELOR.ElreVia.LanguageModelUtilities.ICrossReferenceNode xRefNode in nodes)
                {
                    ILadderPath path = IdentificationModel.GetPath(obj);
                    PELTELOR.ElreVia.Refactoring.IRefactoringOperation operation = nodeDict[xRefNode];
                    // Only remove-variable operations are kept; any other operation in the
                    // collection is skipped.
                    if (operation is IRefactoringRemoveVariableOperation)
                    {
                        inpToRem.Add(new PathOperation(path, operation, xRefNode));
                    }
                }
            }

            return inpToRem;
        }
    }

    /// <summary>
    /// Orders objects by comparing the paths the identification model gives them. It reads the
    /// model passed at construction, not any model that replaces it later.
    /// </summary>
    internal sealed class InputsToRemoveComparer : IComparer<object>
    {
        private readonly IIdentificationModel IdentificationModel;

        public InputsToRemoveComparer(IIdentificationModel identificationModel)
        {
            IdentificationModel = identificationModel;
        }

        public int Compare(object x, object y)
        {
            ILadderPath xPath = IdentificationModel.GetPath(x);
            ILadderPath yPath = IdentificationModel.GetPath(y);
            return xPath.CompareTo(yPath);
        }
    }
}
