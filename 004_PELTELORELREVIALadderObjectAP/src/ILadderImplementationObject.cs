using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ELREVIA.LadderObjectAP
{
    /// <summary>
    /// The LD implementation of a POU, as the IDE stores it and the editor edits it.
    /// </summary>
    public interface ILadderImplementationObject
    {
        /// <summary>
        /// The model. Setting a new model, as an edit does, also renews the identification model.
        /// </summary>
        LadderDataModel DataModel { get; set; }

        IIdentificationModel IdentificationModel { get; }

        /// <summary>
        /// The POU object that holds this implementation.
        /// </summary>
        IObject OwnerObject { get; }
    }
}
