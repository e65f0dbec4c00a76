namespace PELTELOR.ELREVIA.LadderEditor.Editing.Toolbox
{
    /// <summary>
    /// The kinds of items the toolbox offers.
    /// </summary>
    public enum ItemType
    {
        None,
        Network,
        Blockinput,
        Contact,
        Coil,
        Block,
        Jump,
        Return,
        InVariable,
        OutVariable,
        StructuredTextBlock,
    }
}
