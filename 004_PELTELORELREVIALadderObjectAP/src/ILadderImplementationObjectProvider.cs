namespace PELTELOR.ELREVIA.LadderObjectAP
{
    /// <summary>
    /// Hands the editor the LD implementation of the object the IDE opened.
    /// </summary>
    public interface ILadderImplementationObjectProvider
    {
        ILadderImplementationObject GetLadderImplementationObject(object obj);
    }
}
