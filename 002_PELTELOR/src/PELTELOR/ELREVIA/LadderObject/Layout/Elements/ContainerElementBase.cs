using System;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// A base class for elements that contain other elements.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public abstract class ContainerElementBase : LayoutElementWithChildrenBase, IContainerElement
    {
        /// <summary>
        /// Shared with derived shelves and stacks; never empty, because the constructor rejects
        /// null and empty arrays.
        /// </summary>
        protected readonly LayoutElementBase[] _children;

        /// <summary>
        /// Creates an instance of the <see cref="ContainerElementBase"/> class.
        /// </summary>
        /// <param name="children">The child elements of the container element.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        protected ContainerElementBase(LayoutElementBase[] children, SizeSyncInfo sizeSyncInfo, Identification.ILadderPath path)
            : base(sizeSyncInfo, path)
        {
            // Derived layouts take the first, last, maximum and minimum of the children, which
            // would fail on an empty array.
            ExceptionUtil.VerifyNotNullOrEmpty(children, nameof(children));
            _children = children;
        }

        #region Implementation of ILayoutElementBase
        /// <inheritdoc/>
        public override void Accept(ILayoutElementVisitor visitor) => visitor.Visit(this);
        #endregion

        #region Overrides of LayoutElementWithChildrenBase
        /// <inheritdoc/>
        protected override IEnumerable<ILayoutElementBase> GetChildren() => _children;
        #endregion

        #region Overrides of Object
        /// <inheritdoc/>
        public override string ToString() => base.ToString() + $", [{_children.Length}]";
        #endregion
    }
}
