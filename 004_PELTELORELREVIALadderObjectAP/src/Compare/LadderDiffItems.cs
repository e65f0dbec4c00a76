namespace PELTELOR.ELREVIA.LadderObjectAP.Compare
{
    /// <summary>
    /// A difference between two LD objects: the differing items and their state.
    /// </summary>
    internal interface ILadderDiffItem
    {
        object LeftItem { get; }

        object RightItem { get; }

        LadderDiffState DiffState { get; }
    }

    internal enum LadderDiffState
    {
    }
}
