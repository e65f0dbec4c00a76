namespace PELTELOR.ELREVIA.LadderObject.Util
{
    /// <summary>
    /// Extension methods on <see cref="ILadderElement"/>.
    /// </summary>
    public static class LadderElementExtensions
    {
        /// <summary>
        /// Check whether the element is one of those that can be found
        /// at the start of the network:
        /// <list type="bullet">
        /// <item><description>InVariable</description></item>
        /// <item><description>Block without inputs</description></item>
        /// </list>
        /// </summary>
        /// <param name="element">element to be checked</param>
        /// <returns>true if the element is a source; false otherwise.</returns>
        public static bool IsSource(this ILadderElement element)
        {
            // The null-conditional yields null for non-blocks, and null == 0 is false, so only
            // blocks with no inputs count as sources.
            return element is InVariable || ((element as Block)?.Inputs.Length == 0);
        }

        /// <summary>
        /// Check whether the element is a sink.
        /// <list type="bullet">
        /// <item><description>Coil</description></item>
        /// <item><description>OutVariable</description></item>
        /// <item><description>Jump</description></item>
        /// <item><description>Return</description></item>
        /// <item><description>Block without output</description></item>
        /// </list>
        /// </summary>
        /// <param name="element">element to be checked</param>
        /// <returns>true if the element is a sink; false otherwise.</returns>
        public static bool IsSink(this ILadderElement element)
        {
            // A sink may appear only at the end of a sequence; a block with no outputs counts as a
            // sink, while one with outputs does not.
            return element is Coil || element is Jump || element is Return || element is OutVariable ||
                   ((element as Block)?.Outputs.Length == 0);
        }

        /// <summary>
        /// Check whether the element is a <see cref="ParallelClosed"/>
        /// or <see cref="ParallelOpen"/>.
        /// </summary>
        /// <param name="element">element to be checked</param>
        /// <returns>true if the element is parallel; false otherwise.</returns>
        public static bool IsParallel(this ILadderElement element)
        {
            // Both parallel kinds hold branches, which are nested sequences.
            return element is ParallelClosed || element is ParallelOpen;
        }
    }
}
