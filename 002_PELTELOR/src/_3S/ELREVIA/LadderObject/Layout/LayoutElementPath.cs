using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout
{
    /// <summary>
    /// This class describes a path in the layout tree, using references to the layout elements instead of an indexing scheme (like Identification.LadderPath).
    /// </summary>
    public sealed class LayoutElementPath
    {
        /// <summary>
        /// At least one element is required. The given array is kept as it is, without copying.
        /// </summary>
        public LayoutElementPath(params ILayoutElementBase[] elements)
        {
            ExceptionUtil.VerifyNotNullOrEmpty(elements, nameof(elements));
            Elements = elements;
        }

        public ILayoutElementBase[] Elements { get; }
    }
}
