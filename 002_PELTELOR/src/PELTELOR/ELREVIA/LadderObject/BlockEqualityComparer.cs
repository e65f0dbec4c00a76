/*
 * Defines Block equality as the ordered sequence of its type, instance, call type, inputs,
 * outputs, En and Eno. Shared instances cover exact comparison and ignoring whitespace, comments,
 * or both, and network IDs are never considered.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class BlockEqualityComparer : EqualityComparerBase<Block>
    {
        public static readonly BlockEqualityComparer Instance = new BlockEqualityComparer();

        public static readonly BlockEqualityComparer IgnoreWhitespaces = new BlockEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly BlockEqualityComparer IgnoreComments = new BlockEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly BlockEqualityComparer IgnoreAll = new BlockEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        private BlockEqualityComparer() : base(considerNetworkIds: false)
        {
        }

        private BlockEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        /// <summary>
        /// Order matters because the base class pairs the two sequences position by position.
        /// Nested values such as Inputs and Outputs are compared through the member-value comparer
        /// chosen by the flags.
        /// </summary>
        protected override IEnumerable<object> GetMemberValues(Block obj)
        {
            yield return obj.BlockType;
            yield return obj.Instance;
            yield return obj.CallType;
            yield return obj.Inputs;
            yield return obj.Outputs;
            yield return obj.En;
            yield return obj.Eno;
        }

        #endregion
    }
}
