using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderObject.Layout
{
    /// <summary>
    /// Specification of how the layout algorithm should synchronize the size of the vertical or horizontal extent of two layout elements.
    /// </summary>
    public sealed class SizeSyncInfo
    {
        /// <summary>
        /// Factory method that constructs the synchinfo object that synchronizes the widths of two layout elements.
        /// </summary>
        /// <param name="syncElement">The other layout element.</param>
        /// <returns>The constructed obejct.</returns>
        public static SizeSyncInfo ForWidth(LayoutElementBase syncElement)
        {
            // A null height element means this info only synchronizes widths.
            return new SizeSyncInfo(syncElement, null);
        }

        /// <summary>
        /// Factory method that constructs the synchinfo object that synchronizes the heights of two layout elements.
        /// </summary>
        /// <param name="syncElement">The other layout element.</param>
        /// <returns>The constructed obejct.</returns>
        public static SizeSyncInfo ForHeight(LayoutElementBase syncElement)
        {
            // A null width element means this info only synchronizes heights.
            return new SizeSyncInfo(null, syncElement);
        }

        /// <summary>
        /// Constructor.
        /// Use for example SizeSyncInfo.ForWidth when you want to ensure that two layout elements have the same demanded width.
        /// </summary>
        /// <param name="widthSyncElement">The element whose demanded width should be synchronized.</param>
        /// <param name="heightSyncElement">The element whose demanded height should be synchronized.</param>
        public SizeSyncInfo(LayoutElementBase widthSyncElement, LayoutElementBase heightSyncElement)
        {
            WidthSyncElement = widthSyncElement;
            HeightSyncElement = heightSyncElement;
        }

        /// <summary>
        /// The element whose demanded width should be synchronized.
        /// </summary>
        public LayoutElementBase WidthSyncElement { get; }

        /// <summary>
        /// The element whose demanded height should be synchronized.
        /// </summary>
        public LayoutElementBase HeightSyncElement { get; }

        /// <summary>
        /// The empty synchronization info.
        /// </summary>
        public static readonly SizeSyncInfo None = new SizeSyncInfo(null, null);
    }
}
