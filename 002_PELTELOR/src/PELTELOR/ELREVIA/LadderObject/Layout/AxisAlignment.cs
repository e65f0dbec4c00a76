namespace PELTELOR.ELREVIA.LadderObject.Layout
{
    /// <summary>
    /// Alignment of element along the axis
    /// </summary>
    public enum AxisAlignment
    {
        /// <summary>
        /// The element is aligned against the top or the left of the axis
        /// </summary>
        Top,

        /// <summary>
        /// The element is aligned against the center of the axis
        /// </summary>
        Center,

        /// <summary>
        /// The element is aligned against the bottom or the right of the axis
        /// </summary>
        Bottom
    }
}
