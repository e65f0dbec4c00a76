/*
 * Builds the layout of a jump element as an axis shelf holding three parts in order: an insertion
 * stack around a network-position element, the jump symbol, and a centered text element showing
 * the jump target label. Options come from fluent ISetup calls stored in a private SetupData, so
 * they must be set before Build. When a path and the _registeredPathNavs dictionary are both
 * present, Build also records five navigation entries that chain the position marker, symbol and
 * label from left to right.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class JumpLayoutBuilder : ILayoutBuilder<JumpLayoutBuilder, JumpLayoutBuilder.ISetup, AxisShelfElement>
    {
        /// <summary>
        /// Null when the parameterless constructor is used; every derived path is then null and
        /// navigation is skipped.
        /// </summary>
        private readonly ILadderPath _path;

        /// <summary>
        /// Set from outside; while it is null, no navigation entries are recorded.
        /// </summary>
        internal Dictionary<ILadderPath, PathNavigationItem> _registeredPathNavs;

        private readonly SetupData _setup = new SetupData();
        
        public JumpLayoutBuilder()
        {
        }

        public JumpLayoutBuilder(ILadderPath path)
        {
            _path = path;
        }

        public JumpLayoutBuilder Setup(Action<ISetup> action)
        {
            // The action writes into the single SetupData instance that Build reads later.
            action(_setup);
            return this;
        }

        public AxisShelfElement Build()
        {
            var networkPositionPath = _path?.WithPart(LadderPathPart.Before);
            var symbolStackPath = _path?.WithPart(LadderPathPart.Below);
            var symbolPath = _path?.WithPart(LadderPathPart.None);
            var networkPositionElement = networkPositionPath.BuildPlainPositionElement();

            // The up arrow is always hidden; the down arrow is hidden in online layout.
            var insertionStack = LayoutHelper.BuildInsertionStack(
              path_Up: null,
              centerElement: networkPositionElement,
              path_Down: symbolStackPath,
              hideUpArrow: true,
              hideDownArrow: _setup.IsOnlineLayout);

            // The symbol uses the bare element path (part None), which is also its navigation key.
            var symbolElement = new PlainElement(1, 2, path: symbolPath);
            symbolElement.RenderingAttributes.Add(GraphicalElement.Glyph, Glyph.Jump);
            symbolElement.RenderingAttributes.Add(GraphicalElement.ContainerSelectable);
            symbolElement.RenderingAttributes.AddIf(GraphicalElement.ModifierNegated, _setup.Negated);
            symbolElement.Hint = "jump symbol";

            var labelPath = _path?.WithPart(LadderPathPart.JumpTarget);
            // An empty label is replaced by a single space before being passed to the text
            // element; a label that was never set is still null here and is passed on unchanged.
            var staticTextElement = new StaticTextElement(_setup.Label == string.Empty ? " ": _setup.Label, null, 1f, null, AxisAlignment.Center, null, labelPath);
            staticTextElement.RenderingAttributes.Add(GraphicalElement.TextElementHorizontalAlignment, TextElementHorizontalAlignment.Center);
            staticTextElement.RenderingAttributes.Add(GraphicalElement.ContainerSelectable);
            staticTextElement.Hint = "jump target text";

            // The order of this array (insertion stack, symbol, label) matches the left-to-right
            // order in the navigation entries.
            var axisShelfElement = new AxisShelfElement(new LayoutElementBase[] {insertionStack, symbolElement, staticTextElement}, path: _path);
            axisShelfElement.Hint = "jump element";
            // Registration follows construction of all three parts, as in the other builders.
            RegisterNavigation();

            return axisShelfElement;
        }

        #region Mounting Dict

        /// <summary>
        /// Unlike the contact builder, all entries use the label path as their layout path.
        /// Vertically, network stack, position and the below stack form a chain. Horizontally, the
        /// position links right to the symbol and the symbol to the label, and the label links back
        /// left to the symbol.
        /// </summary>
        private void RegisterNavigation()
        {
            if (_path == null || _registeredPathNavs == null)
                return;

            var networkStackPath = _path.WithPart(LadderPathPart.NetworkStack);
            var networkPositionPath = _path.WithPart(LadderPathPart.Before);
            var symbolStackPath = _path.WithPart(LadderPathPart.Below);
            var glyphPath = _path.WithPart(LadderPathPart.None);
            var labelPath = _path.WithPart(LadderPathPart.JumpTarget);

            ILadderPath layoutPath = labelPath;
            var networkStackNav = new PathNavigationItem(
                layoutPath,
                current: networkStackPath,
                nextLeft: null,
                nextRight: glyphPath,
                nextUp: null,
                nextDown: networkPositionPath);

            var networkPositionNav = new PathNavigationItem(
                layoutPath,
                current: networkPositionPath,
                nextLeft: null,
                nextRight: glyphPath,
                nextUp: networkStackPath,
                nextDown: symbolStackPath);

            var symbolStackNav = new PathNavigationItem(
                layoutPath,
                current: symbolStackPath,
                nextLeft: null,
                nextRight: glyphPath,
                nextUp: networkPositionPath,
                nextDown: null);

            var symbolNav = new PathNavigationItem(
                layoutPath,
                current: glyphPath,
                nextLeft: networkPositionPath,
                nextRight: labelPath,
                nextUp: null,
                nextDown: null);

            var labelNav = new PathNavigationItem(
                layoutPath,
                current: labelPath,
                nextLeft: glyphPath,
                nextRight: null,
                nextUp: null,
                nextDown: null);
            
            // Dictionary.Add rejects duplicate keys, so a second Build of the same instance with
            // registration active throws.
            _registeredPathNavs.Add(networkStackPath, networkStackNav);
            _registeredPathNavs.Add(networkPositionPath, networkPositionNav);
            _registeredPathNavs.Add(symbolStackPath, symbolStackNav);
            _registeredPathNavs.Add(glyphPath, symbolNav);
            _registeredPathNavs.Add(labelPath, labelNav);
        }
        #endregion
        
        #region SetupData
        /// <summary>
        /// Needs no layout options; Label stays null and both flags stay false until the matching
        /// setup calls.
        /// </summary>
        private sealed class SetupData : ISetup
        {
            public string Label { get; private set; }

            public bool Negated { get; private set; }

            /// <summary>
            /// Overwrites any earlier label; the last call wins.
            /// </summary>
            public ISetup WithLabel(string label)
            {
                Label = label;
                return this;
            }

            public ISetup Negate()
            {
                return NegateIf(true);
            }

            public bool IsOnlineLayout { get; private set; }

            /// <summary>
            /// Only sets the flag, so a later NegateIf(false) cannot undo an earlier Negate.
            /// </summary>
            public ISetup NegateIf(bool condition)
            {
                if (condition)
                    Negated = true;
                return this;
            }

            /// <summary>
            /// One-way switch that only controls the down arrow of the insertion stack.
            /// </summary>
            public ISetup WithOnlineLayoutIf(bool condition)
            {
                if (condition)
                    IsOnlineLayout = true;
                return this;
            }
        }
        #endregion

        #region ISetup

        public interface ISetup
        {
            ISetup WithLabel(string label);

            ISetup Negate();

            ISetup NegateIf(bool condition);
            ISetup WithOnlineLayoutIf(bool condition);
        }
        #endregion
    }
}
