using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Diff
{
    /// <summary>
    /// Holds the state for one step of a D-path search used when computing differences.
    /// </summary>
    internal struct UpDown
    {
        /// <summary>
        /// Contains the best D-paths for each number of moves
        /// </summary>
        public int[] Vector;

        /// <summary>
        /// Offset maps a diagonal k in the range -K to K onto an index of Vector.
        /// </summary>
        public int K;

        /// <summary>
        /// The starting position [0;K] linked to the (-K,K) range for K.
        /// </summary>
        public int Offset;
    }
}
