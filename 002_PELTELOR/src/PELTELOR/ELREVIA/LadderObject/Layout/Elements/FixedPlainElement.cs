using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// Represents a plain element that does not change its size. In other words, <see cref="ILayoutElementBase.HasFixedSize"/>
    /// is <c>true</c> for this element.
    /// </summary>
    public sealed class FixedPlainElement : PlainElement
    {
        /// <summary>
        /// Creates an instance of the <see cref="FixedPlainElement"/> class.
        /// </summary>
        /// <param name="width">The width of the element.</param>
        /// <param name="height">The height of the element.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        public FixedPlainElement(float width, float height, Identification.ILadderPath path)
            : base(width, height, null, path)
        { }

        #region Overrides of PlainElement
        /// <inheritdoc/>
        public override void Accept(ILayoutElementVisitor visitor) => visitor.Visit(this);

        /// <inheritdoc/>
        public override bool HasFixedSize => true;
        #endregion
    }
}
