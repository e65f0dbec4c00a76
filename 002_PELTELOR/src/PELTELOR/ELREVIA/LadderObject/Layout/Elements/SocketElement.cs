using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// Represents a box containing one element that contains left and/or right connectors (sockets) that connect other
    /// elements with this one.
    /// </summary>
    /// <remarks>
    /// A socket element only knows the paths to its connection sockets, it does not know anything of other elements
    /// (besides its child). Its knowledge is limited to elements AFTER layouting. Its knowledge is further limited
    /// to the elements that are to its left and right, not later (because they do not have a location yet during the
    /// positioning call of <see cref="ILayoutElementBase.AlignChildren"/> of this instance).
    ///
    /// The left socket offset positions (<see cref="LeftSocketOffsets"/>) are calculated in the <see cref="SetSocketOffsets"/>
    /// method, which must be called after all other elements have been layouted (synched with <see cref="ILayoutElementBase.Width"/>,
    /// <see cref="ILayoutElementBase.Height"/>, <see cref="ILayoutElementBase.LeftAxis"/>, <see cref="ILayoutElementBase.RightAxis"/>
    /// and <see cref="ILayoutElementBase.Y"/>). Similarly, <see cref="RightSocketOffsets"/> is calculated. If they are
    /// not, obtaining the offsets throws an exception.
    /// </remarks>
    public sealed class SocketElement : LayoutElementWithChildrenBase, ISocketElement
    {
        private readonly LayoutElementBase _child;
        private readonly LayoutElementPath[] _leftSockets;
        private readonly LayoutElementPath[] _rightSockets;
        /// <summary>
        /// Stays null until SetSocketOffsets runs; reading the offsets before that throws.
        /// </summary>
        private float[]? _leftSocketOffsets, _rightSocketOffsets;

        /// <summary>
        /// Creates an instance of the <see cref="SocketElement"/> class.
        /// </summary>
        /// <param name="child">The child element that contains the connection points.</param>
        /// <param name="leftSockets">A list of socket offsets to which left connections can connect to.</param>
        /// <param name="rightSockets">A similar list to the right.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        public SocketElement(LayoutElementBase child, LayoutElementPath[] leftSockets, LayoutElementPath[] rightSockets,
            SizeSyncInfo sizeSyncInfo, Identification.ILadderPath path)
            : base(sizeSyncInfo, path)
        {
            ExceptionUtil.VerifyNotNull(leftSockets, nameof(leftSockets));
            ExceptionUtil.VerifyNotNull(rightSockets, nameof(rightSockets));
            ExceptionUtil.VerifyNotNull(child, nameof(child));

            // VerifyNotNull above already rejects a null child, so this throw is never reached.
            _child = child ?? throw new ArgumentNullException(nameof(child));
            _leftSockets = leftSockets;
            _rightSockets = rightSockets;
        }

        #region Implementation of ISocketElement
        /// <inheritdoc/>
        public float[] LeftSocketOffsets => GetOrThrow(_leftSocketOffsets, nameof(LeftSocketOffsets));

        /// <inheritdoc/>
        public float[] RightSocketOffsets => GetOrThrow(_rightSocketOffsets, nameof(RightSocketOffsets));

        /// <inheritdoc/>
        public int LeftSocketCount => _leftSockets.Length;
        #endregion

        #region Overrides of LayoutElementWithChildrenBase
        /// <inheritdoc/>
        public override void Accept(ILayoutElementVisitor visitor) => visitor.Visit(this);

        /// <inheritdoc/>
        public override void SetSizeAndAxes(ITextMeasurementService tms, bool initialCall)
        {
            // The size only grows; the axes are copied from the child only on the initial call,
            // because later on SetSocketOffsets may have replaced them.
            GrowSize(_child.Width, _child.Height);
            if (initialCall)
                SetAxes(_child.LeftAxis, _child.RightAxis);
        }

        /// <inheritdoc/>
        public override void AlignChildren(ITextMeasurementService tms)
        {
            // The child fills the socket element from its own origin.
            _child.SetPosition(0, 0);
        }

        /// <inheritdoc />
        public void SetSocketOffsets()
        {
            // The offsets are measured relative to this element, by summing each path element's Y
            // (each relative to its parent) and adding the axis of the last element on the path.
            // For example, Ys of 4 and 6 with a left axis of 3 give 13.
            CalculateOffsets(_leftSockets, child => child.LeftAxis, so => _leftSocketOffsets = so);
            CalculateOffsets(_rightSockets, child => child.RightAxis, so => _rightSocketOffsets = so);

            void CalculateOffsets(LayoutElementPath[] paths, Func<ILayoutElementBase, float> getAxis,
                Action<float[]> setSocketOffset)
            {
                var realSockets = paths.Select(path => path.Elements.Sum(e => e.Y) + getAxis(path.Elements.QuickLast())).ToArray();
                setSocketOffset(realSockets);
            }

            // actually set the axes of the socket element to something useful, connected elements might use this later,
            // but it is a useful basis to set them to the first offsets
            SetAxes(_leftSocketOffsets!.Length > 0 ? _leftSocketOffsets[0] : LeftAxis,
                _rightSocketOffsets!.Length > 0 ? _rightSocketOffsets[0] : RightAxis);
        }

        /// <inheritdoc/>
        protected override IEnumerable<ILayoutElementBase> GetChildren()
        {
            yield return _child;
        }
        #endregion
    }
}
