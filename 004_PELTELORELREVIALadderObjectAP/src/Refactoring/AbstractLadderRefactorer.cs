/*
 * Base for ladder refactoring steps that act on a data model and its identification model.
 * Subclasses implement PerformOperation and apply each edit through ExecuteAndUpdateModels. That
 * method swaps in the models returned by the edit, so the next step works on the updated state
 * instead of the one passed to the constructor.
 */
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObjectAP.Util;
using PELTELOR.ElreVia.Refactoring;

namespace PELTELOR.ELREVIA.LadderObjectAP.Refactoring
{
    public abstract class AbstractLadderRefactorer
    {
        public abstract void PerformOperation(IDictionary<long, ICrossRefCollection> dict);

        public LadderDataModel DataModel { get; protected set; }

        public IIdentificationModel IdentificationModel { get; protected set; }

        public bool Modified { get; internal set; }

        protected readonly Locus _locus;

        protected AbstractLadderRefactorer(LadderDataModel dataModel, IIdentificationModel identificationModel,
            Locus locus)
        {
            ExceptionUtil.VerifyNotNull(dataModel, nameof(dataModel));
            ExceptionUtil.VerifyNotNull(identificationModel, nameof(identificationModel));
            ExceptionUtil.VerifyNotNull(locus, nameof(locus));

            DataModel = dataModel;
            IdentificationModel = identificationModel;
            _locus = locus;
        }

        /// <summary>
        /// Maps a path inside a block back to the block. The part is dropped first; if that path
        /// lands on an operand or a pin, the block is one level up. Any other object gives null.
        /// </summary>
        public Block GetBlockAtPath(ILadderPath path)
        {
            object obj = IdentificationModel.GetObject(path.WithoutPart());
            Block block = obj as Block;
            if (block != null)
            {
                return block;
            }
            else if (obj is Operand)
            {
                ILadderPath blockPath = path.WithoutPart().GetParent();
                return IdentificationModel.GetObject(blockPath) as Block;
            }
            else if (obj is Input || obj is Output)
            {
                ILadderPath blockPath = path.WithoutPart().GetParent();
                return IdentificationModel.GetObject(blockPath) as Block;
            }
            return null;
        }

        protected void ExecuteAndUpdateModels(ModificationPromise operation)
        {
            // A null operation leaves both models untouched but clears Modified, even if an
            // earlier call in the same run had set it.
            if (operation == null)
            {
                Modified = false;
                return;
            }
            ModificationResult result = operation.Invoke();
            DataModel = result.DataModel;
            IdentificationModel = result.IdentificationModel;
            Modified = true;
        }
    }
}
