using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ELREVIA.LadderObjectAP
{
    /// <summary>
    /// Takes the LD implementation out of the POU object the IDE opened; an object without an LD
    /// implementation gives null.
    /// </summary>
    public sealed class LadderImplementationObjectProvider : ILadderImplementationObjectProvider
    {
        public ILadderImplementationObject GetLadderImplementationObject(object obj)
        {
            return (obj as IPOUObject)?.Implementation as ILadderImplementationObject;
        }
    }
}
