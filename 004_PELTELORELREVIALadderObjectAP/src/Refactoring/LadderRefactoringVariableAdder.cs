/*
 * Adds a new input or output pin to every block that holds a cross-reference of an add-variable
 * refactoring. PrepareOperations collects these operations per object. PerformOperation then
 * issues one AddBlockPin call covering all the blocks and uses the first operation's settings for
 * every one of them.
 */
namespace PELTELOR.ELREVIA.LadderObjectAP.Refactoring
{
    using System.Collections.Generic;
    using System.Linq;
    using PELTELOR.ELREVIA.LadderObject;
    using PELTELOR.ELREVIA.LadderObject.Identification;
    using PELTELOR.ELREVIA.LadderObject.Modification;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.LanguageModelUtilities;
    using PELTELOR.ElreVia.Refactoring;
    using PELTELOR.ElreVia.VarDeclObject;
    internal class LadderRefactoringVariableAdder : AbstractLadderRefactorer
    {
        public LadderRefactoringVariableAdder(LadderDataModel dataModel, IIdentificationModel identificationModel, Locus locus)
            : base(dataModel, identificationModel, locus)
        {
        }

        public override void PerformOperation(IDictionary<long, ICrossRefCollection> dict)
        {
            ModificationPromise promise = null;
            var list = PrepareOperations(dict);
            var blocks = list.Select(po => GetBlockAtPath(po.Path)).ToArray();

            // Nothing is changed and Modified is cleared when there is no operation or when any
            // occurrence lies outside a block.
            if (list.Count == 0 || blocks.Contains(null))
            {
                Modified = false;
                return;
            }

            var op = list.First().Operation as IRefactoringAddVariableOperation;

            string strDefaultValue;

            // With NoDefault the literal _REFACTOR_ is passed as the value text; otherwise the
            // operation's DefaultParameterValue is used.
            if (op.CallParameterMode == AddCallParameterMode.NoDefault)
            {
                strDefaultValue = "_REFACTOR_";
            }
            else
            {
                strDefaultValue = op.DefaultParameterValue;
            }

            var newVarDeclaration = op.VariableDeclaration;
            LadderPathPart pathScopePart;
            // InOut variables become input pins, the same as Input variables. Any other scope
            // returns without a change and without setting Modified.
            if (newVarDeclaration.Scope == VarDeclarationScope.InOut || newVarDeclaration.Scope == VarDeclarationScope.Input)
            {
                pathScopePart = LadderPathPart.BlockInput;
            }
            else if (newVarDeclaration.Scope == VarDeclarationScope.Output)
            {
                pathScopePart = LadderPathPart.BlockOutput;
            }
            else
            {
                return;
            }

            // Each block path gets the pin part for the chosen side, and the single AddBlockPin
            // call applies to all of them.
            var arPath = blocks.Select(block => IdentificationModel.GetPath(block).WithPart(pathScopePart)).ToArray();
            var oldState = new EditorState(DataModel, IdentificationModel, _locus, arPath, null);

            promise = APEnvironment.Modification.AddBlockPin(op.Name, strDefaultValue, oldState);
            ExecuteAndUpdateModels(promise);
        }

        private List<PathOperation> PrepareOperations(IDictionary<long, ICrossRefCollection> dict)
        {
            var objToVariableChange =
                dict.Keys.Where(o => IdentificationModel.GetObject(o) != null)
                        .Select(e => IdentificationModel.GetObject(e))
                        .ToList();

            var operations = new List<PathOperation>();
            foreach (var item in objToVariableChange)
            {
                var xCol = dict[IdentificationModel.GetPositionId(item)];

                // Occurrences stay in the collection's own order, with no sorting by offset.
                foreach (var node in xCol)
                {
                    var ladderPath = this.IdentificationModel.GetPath(item);
                    var operation = xCol[node];

                    if (operation is IRefactoringAddVariableOperation)
                    {
                        operations.Add(new PathOperation(ladderPath, operation, node));
                    }
                }
            }

            return operations;
        }
    }
}
