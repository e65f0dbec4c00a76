using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// Represents an empty plain element that stands in for text that was not rendered due to lack of space.
    /// </summary>
    public sealed class EmptyTextPlaceholderElement : PlainElement, IEmptyTextPlaceholderElement
    {
        /// <summary>
        /// Creates an instance of the <see cref="EmptyTextPlaceholderElement"/> class.
        /// </summary>
        /// <param name="width">The width of the placeholder.</param>
        /// <param name="height">The height of the placeholder.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        public EmptyTextPlaceholderElement(float width, float height, Identification.ILadderPath path)
            : base(width, height, null, path)
        { }

        #region Overrides of PlainElement
        /// <inheritdoc/>
        public override void Accept(ILayoutElementVisitor visitor) => visitor.Visit((IPlainElement)this);
        #endregion
    }
}
