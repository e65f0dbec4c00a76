namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// The view state of an editor: whether the IDE shows it.
    /// </summary>
    public sealed class State
    {
        public bool Visible { get; set; }
    }
}
