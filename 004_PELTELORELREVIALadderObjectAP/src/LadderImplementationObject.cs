using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.FindReplace;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObjectAP.Refactoring;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Refactoring;

namespace PELTELOR.ELREVIA.LadderObjectAP
{
    /// <summary>
    /// The LD implementation of a POU: the model, its identification model and the POU that owns
    /// it. The IDE reads its texts by position and runs its refactorings through it.
    /// </summary>
    public sealed class LadderImplementationObject : ILadderImplementationObject, IEmbeddedObject, IRefactorableObject
    {
        private LadderDataModel _dataModel;

        public LadderImplementationObject(LadderDataModel dataModel)
        {
            DataModel = dataModel;
        }

        public LadderDataModel DataModel
        {
            get { return _dataModel; }
            set
            {
                ExceptionUtil.VerifyNotNull(value, nameof(value));
                _dataModel = value;
                IdentificationModel = LadderServices.Identification.CreateIdentificationModel(value);
            }
        }

        public IIdentificationModel IdentificationModel { get; private set; }

        public IObject OwnerObject { get; set; }

        /// <summary>
        /// The text of a position is the searchable text (operand, title, comment, block type and so
        /// on) whose position it is; a position without text gives an empty string and length 0.
        /// </summary>
        public string GetContentString(ref long nPosition, ref int nLength, bool bComplete)
        {
            var path = IdentificationModel.Convert(nPosition, out short offset);
            var textPosition = path == null ? nPosition : IdentificationModel.Convert(path, 0);
            var text = new FindReplaceService().CollectSearchableTextBlocks(DataModel, IdentificationModel)
                .FirstOrDefault(block => block.PositionIds.Contains(textPosition))?.Text ?? string.Empty;
            if (bComplete)
            {
                nPosition = textPosition;
                nLength = text.Length;
                return text;
            }
            var start = Math.Min(offset, text.Length);
            nLength = Math.Max(0, Math.Min(nLength, text.Length - start));
            return text.Substring(start, nLength);
        }

        /// <summary>
        /// Runs the refactorer of each kind of operation found in the cross references, one after the
        /// other on the model the previous one left.
        /// </summary>
        public bool PerformRefactoring(int projectHandle, Guid objectGuid, IDictionary<long, ICrossRefCollection> crossReferences)
        {
            var locus = new Locus(projectHandle, objectGuid);
            var operations = crossReferences.Values.SelectMany(collection => collection.Select(node => collection[node])).ToList();
            var refactorers = new List<Func<AbstractLadderRefactorer>>();
            if (operations.OfType<IRefactoringRenameOperation>().Any())
                refactorers.Add(() => new LadderRefactoringRenamer(DataModel, IdentificationModel, locus));
            if (operations.OfType<IRefactoringAddVariableOperation>().Any())
                refactorers.Add(() => new LadderRefactoringVariableAdder(DataModel, IdentificationModel, locus));
            if (operations.OfType<IRefactoringRemoveVariableOperation>().Any())
                refactorers.Add(() => new LadderRefactoringVariableRemover(DataModel, IdentificationModel, locus));

            var modified = false;
            foreach (var create in refactorers)
            {
                var refactorer = create();
                refactorer.PerformOperation(crossReferences);
                if (refactorer.Modified)
                {
                    DataModel = refactorer.DataModel;
                    modified = true;
                }
            }
            return modified;
        }
    }
}
