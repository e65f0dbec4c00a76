/*
 * Lays out a group of leaf elements stacked vertically on the left and one socket root on the
 * right, with the first leaf's right axis lined up with the root's left axis. SetSizeAndAxes and
 * AlignChildren both recompute the same geometry through CalculateAlignment. The sizes and axes of
 * all leaves and of the root must therefore be set before either is called. The width leaves one
 * line height of gap per leaf between the widest leaf and the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    public sealed class ConnectionElement : LayoutElementWithChildrenBase, IConnectionElement
    {
        private readonly LayoutElementBase[] _leaves;
        private readonly SocketElement _root;

        /// <summary>
        /// Creates an instance of the <see cref="ConnectionElement"/> class.
        /// </summary>
        /// <param name="leaves">The elements to the left of the <paramref name="root"/> left socket connections.</param>
        /// <param name="root">The element to the right onto which the upper part (<paramref name="leaves"/>) are merged.</param>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        public ConnectionElement(LayoutElementBase[] leaves, SocketElement root,
            SizeSyncInfo sizeSyncInfo = null, Identification.ILadderPath path = null)
            : base(sizeSyncInfo, path)
        {
            ExceptionUtil.VerifyNotNullOrEmpty(leaves, nameof(leaves));
            ExceptionUtil.VerifyNotNull(root, nameof(root));

            // Each leaf connects to one left socket of the root, so the counts must match; for
            // example, three leaves need a root with three left sockets.
            if (root.LeftSocketCount != leaves.Length)
                throw new ArgumentException("The root element must have exactly one left socket per leaf element.");

            _leaves = leaves;
            _root = root;
        }

        #region Implementation of IConnectionElement
        /// <inheritdoc/>
        public ISocketElement Root => _root;

        /// <inheritdoc/>
        public ILayoutElementBase[] Leaves => _leaves;
        #endregion

        #region Overrides of LayoutElementWithChildrenBase
        /// <inheritdoc/>
        protected override IEnumerable<ILayoutElementBase> GetChildren()
        {
            foreach (var leaf in _leaves)
                yield return leaf;
            yield return _root;
        }

        /// <inheritdoc/>
        public override void Accept(ILayoutElementVisitor visitor) => visitor.Visit(this);

        /// <inheritdoc/>
        public override void SetSizeAndAxes(ITextMeasurementService tms, bool initialCall)
        {
            CalculateAlignment(tms, out var width, out var height, out _, out var leafYs, out var socketOuterOffset, out var rootY);
            GrowSize(width, height);
            // The left axis comes from the first leaf and the right axis from the root, each
            // shifted by the Y offset computed for it.
            SetAxes(leafYs[0] + _leaves[0].LeftAxis, rootY + _root.RightAxis);
        }

        /// <inheritdoc/>
        public override void AlignChildren(ITextMeasurementService tms)
        {
            CalculateAlignment(tms, out var width, out var height, out var leafXs, out var leafYs, out var rootX, out var rootY);
            for (var i = 0; i < leafXs.Length; i++)
            {
                _leaves[i].SetPosition(leafXs[i], leafYs[i]);
            }

            _root.SetPosition(rootX, rootY);
        }

        private void CalculateAlignment(ITextMeasurementService tms,
            out float width, out float height,
            out float[] leafXs, out float[] leafYs,
            out float rootX, out float rootY)
        {
            var maxLeafWidth = _leaves.Max(leaf => leaf.Width);
            // For example, a widest leaf of 50, a root of 30, a line height of 10 and two leaves
            // give 50 + 30 + 20 = 100.
            width = maxLeafWidth + _root.Width + tms.LineHeight * _leaves.Length;

            // The first leaf is placed so its left axis sits at 0, and the root is then placed so
            // its left axis meets the first leaf's right axis.
            var curMinY = -_leaves.QuickFirst().LeftAxis;
            rootY = curMinY + _leaves.QuickFirst().RightAxis - _root.LeftAxis;

            // Shifting both by the smaller Y keeps the coordinates non-negative; leaf axes of 10
            // and a root left axis of 25 give -10 and -25, so the leaf lands at 15 and the root at
            // 0.
            var minY = Math.Min(curMinY, rootY);
            curMinY -= minY;
            rootY = rootY - minY;

            leafYs = new float[_leaves.Count()];
            leafYs[0] = curMinY;
            for (var i = 1; i < leafYs.Length; i++)
            {
                // Each further leaf goes below the previous one with one line height of gap.
                leafYs[i] = leafYs[i - 1] + _leaves[i - 1].Height + tms.LineHeight;
            }

            var curMaxY = leafYs.QuickLast() + _leaves.QuickLast().Height;
            var rootMaxY = rootY + _root.Height;
            // The height covers whichever reaches lower, the last leaf or the root.
            height = Math.Max(curMaxY, rootMaxY);

            // All leaves start at X 0, and the root is pushed against the right edge.
            leafXs = _leaves.Select(leaf => 0f).ToArray();
            rootX = width - _root.Width;
        }
        #endregion
    }
}
