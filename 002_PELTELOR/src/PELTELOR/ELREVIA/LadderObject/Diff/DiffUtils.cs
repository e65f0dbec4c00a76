/*
 * DiffData pairs an array of integer codes with a Modified flag array, and LeftRight ties one
 * DiffData to a Lower–Upper index range within it.
 */
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ELREVIA.LadderObject.Diff
{
    internal sealed class DiffData
    {
        public DiffData(int[] codes)
        {
            Codes = codes;
            // Modified holds two flags per code, all false at first, so 3 codes give 6 flags.
            Modified = new bool[2 * codes.Length];
        }

        public int[] Codes { get; }
        public bool[] Modified { get; }
    }

    internal struct LeftRight
    {
        public LeftRight(DiffData diffData, int lower, int upper)
        {
            DiffData = diffData;
            Lower = lower;
            Upper = upper;
        }

        public DiffData DiffData;
        public int Lower;
        public int Upper;
    }
}
