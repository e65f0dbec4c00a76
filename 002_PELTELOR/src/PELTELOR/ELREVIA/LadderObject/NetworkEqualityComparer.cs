/*
 * Compares networks by title, comment, label, out-commented state and sequence, optionally
 * preceded by the network ID. Variants either consider or ignore the ID, or ignore whitespace,
 * comments, or both with the ID ignored.
 */
namespace PELTELOR.ELREVIA.LadderObject
{
    using System.Collections.Generic;

    public sealed class NetworkEqualityComparer : EqualityComparerBase<Network>
    {
        public static readonly NetworkEqualityComparer ConsiderId = new NetworkEqualityComparer(considerId: true);
        public static readonly NetworkEqualityComparer IgnoreId = new NetworkEqualityComparer( considerId: false);

        public static readonly NetworkEqualityComparer IgnoreWhitespaces = new NetworkEqualityComparer(ignoreWhitespaces: true, ignoreComments: false);
        public static readonly NetworkEqualityComparer IgnoreComments = new NetworkEqualityComparer(ignoreWhitespaces: false, ignoreComments: true);
        public static readonly NetworkEqualityComparer IgnoreAll = new NetworkEqualityComparer(ignoreWhitespaces: true, ignoreComments: true);

        /// <summary>
        /// Stays false in the ignore-flag constructor, so those variants never yield Id.
        /// </summary>
        private readonly bool _considerId;
        
        private NetworkEqualityComparer(bool considerId) : base(considerId)
        {
            _considerId = considerId;
        }

        private NetworkEqualityComparer(bool ignoreWhitespaces, bool ignoreComments) : base(considerNetworkIds: false, ignoreWhitespaces, ignoreComments)
        {
        }

        #region Method Declarations

        protected override IEnumerable<object> GetMemberValues(Network obj)
        {
            // Both networks pass through the same comparer, so putting Id first keeps the
            // positions aligned.
            if (_considerId)
            {
                yield return obj.Id;
            }
            // Trim only strips leading and trailing whitespace: " Start " equals "Start", but
            // "Start up" does not equal "Startup".
            yield return _bIgnoreWhitespaces ? obj.Title.Trim() : obj.Title;
            // The comment is dropped rather than replaced, on both sides alike, which also lowers
            // the member count fed into the hash.
            if(!_bIgnoreComments)
                yield return _bIgnoreWhitespaces ? obj.Comment.Trim() : obj.Comment;
            yield return obj.Label;
            yield return obj.OutCommented;
            yield return obj.Sequence;
        }
        #endregion
    }
}
