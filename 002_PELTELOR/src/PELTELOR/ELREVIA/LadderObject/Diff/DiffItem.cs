/*
 * Holds one step of a diff as a left index, a right index and counts of deleted and inserted
 * entries, and compares by value on all four numbers so equal steps can be matched or used as
 * keys.
 */
namespace PELTELOR.ELREVIA.LadderObject.Diff
{
    public sealed class DiffItem : IDiffItem
    {
        public DiffItem(int leftIndex, int rightIndex, int deleted, int inserted)
        {
            LeftIndex = leftIndex;
            RightIndex = rightIndex;
            Deleted = deleted;
            Inserted = inserted;
        }
        public int LeftIndex { get; }
        public int RightIndex { get; }
        public int Deleted { get; }
        public int Inserted { get; }

        public bool Equals(IDiffItem other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            return LeftIndex == other.LeftIndex
                && RightIndex == other.RightIndex
                && Deleted == other.Deleted
                && Inserted == other.Inserted;
        }
        public override bool Equals(object obj) { return Equals(obj as DiffItem); }
        /// <summary>
        /// Folds the four fields with different multipliers so that swapped values hash
        /// differently; for example (1,2,3,4) gives 1, then 15, then 258, then 8002.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = LeftIndex;
            hash = 13 * hash + RightIndex;
            hash = 17 * hash + Deleted;
            hash = 31 * hash + Inserted;
            return hash;
        }
        public override string ToString()
        {
            return $"LeftIndex={LeftIndex},RightIndex={RightIndex},Deleted={Deleted},Inserted={Inserted}";
        }
    }
}
