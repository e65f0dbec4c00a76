namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    /// <summary>
    /// Position of current element
    /// </summary>
    internal enum Area
    {
        /// <summary>
        /// Element is on existing place, but outside of used columns
        /// </summary>
        Before,

        /// <summary>
        /// Element is in first column
        /// </summary>
        First,

        /// <summary>
        /// Element is above ParallelOpen
        /// </summary>
        Above,

        /// <summary>
        /// Element is in upper branch
        /// </summary>
        UpperBranch,

        /// <summary>
        /// Element is in middle branch
        /// </summary>
        Middle,

        /// <summary>
        /// Element is in lower branch
        /// </summary>
        LowerBranch,

        /// <summary>
        /// Element is below ParallelClose
        /// </summary>
        Below,

        /// <summary>
        /// Element is behind first element in upper branch
        /// </summary>
        AfterFirst,

        /// <summary>
        /// Element is behind upper branch (inner area for upper branch)
        /// </summary>
        AfterUpperIn,

        /// <summary>
        /// Element is behind upper branch (outer area for upper branch)
        /// </summary>
        AfterUpperOut,

        /// <summary>
        /// Used column is temporary enlarged for placing element
        /// </summary>
        Temp
    }
}
