namespace PELTELOR.ELREVIA.LadderObjectAP
{
    /// <summary>
    /// An editor of an LD object, as the IDE asks it for the object it edits.
    /// </summary>
    public interface ILadderEditor
    {
        object GetImplementationObject(bool bToModify);
    }
}
