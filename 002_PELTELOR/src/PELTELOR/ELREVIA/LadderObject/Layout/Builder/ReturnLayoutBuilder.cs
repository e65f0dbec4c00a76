/*
 * Builds the layout for a RETURN element as one shelf of four parts: an insertion stack in front,
 * a start glyph that carries the optional negation, the fixed RETURN text and an end glyph. Setup
 * runs the caller's action on a private SetupData that holds the negation and online-layout flags.
 * Build reads those flags and derives every part's path from the builder's path. It then records
 * navigation entries in _registeredPathNavs when both the path and that dictionary are present.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Util;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;


namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class ReturnLayoutBuilder : ILayoutBuilder<ReturnLayoutBuilder, ReturnLayoutBuilder.ISetup, AxisShelfElement>
    {
        const string RETURNTEXT = "RETURN";
        private readonly ILadderPath _path;
        /// <summary>
        /// Assigned from outside this class, and registration is skipped while it is null.
        /// Dictionary.Add throws if Build runs twice for the same path into one dictionary.
        /// </summary>
        internal Dictionary<ILadderPath, PathNavigationItem> _registeredPathNavs;

        /// <summary>
        /// Without a path, every derived path is null and no navigation is registered.
        /// </summary>
        public ReturnLayoutBuilder() : this(null)
        {

        }
        public ReturnLayoutBuilder(ILadderPath path)
        {
            _path = path;
        }

        public ReturnLayoutBuilder Setup(Action<ISetup> action)
        {
            action(_setup);
            return this;
        }

        private readonly SetupData _setup = new SetupData();

        public AxisShelfElement Build()
        {

            // Both glyph elements carry this same path, which is also the key of the parent
            // navigation entry.
            ILadderPath parentPath = _path?.WithPart(LadderPathPart.None);

            PlainElement graphicalElement = new PlainElement(1, 2, null, parentPath);
            graphicalElement.RenderingAttributes.Add(GraphicalElement.Glyph, Glyph.ReturnStart);
            graphicalElement.RenderingAttributes.Add(GraphicalElement.IsOrConcatenated);
            graphicalElement.RenderingAttributes.AddIf(GraphicalElement.ModifierNegated, _setup.Negated);

            //Build the element for the border of the prefix/postfix-operand
            ILadderPath plainPath = _path?.WithPart(LadderPathPart.Before);
            ILadderPath exprPath = _path?.WithPart(LadderPathPart.Below);
            // The insertion stack is built from a plain position element at the Before path and
            // from the Below path, with the online-layout flag passed through.
            StackElement preOrPostOperand = LayoutHelper.BuildInsertionStack(null, LayoutHelper.BuildPlainPositionElement(plainPath), exprPath, true, _setup.IsOnlineLayout);

            //Build the element for the return-text
            ILadderPath textPath = _path?.WithPart(LadderPathPart.ReturnText);
            // No character limit, at most one line, centred on the axis.
            StaticTextElement returnText = new StaticTextElement(RETURNTEXT, default(float?), 1, null, AxisAlignment.Center, null, textPath);
            returnText.RenderingAttributes.Add(GraphicalElement.TextElementType, TextElementType.Address);
            returnText.RenderingAttributes.Add(GraphicalElement.IsTruncated);
            returnText.RenderingAttributes.Add(GraphicalElement.TextElementHorizontalAlignment, TextElementHorizontalAlignment.Center);
            returnText.RenderingAttributes.Add(GraphicalElement.TextElementVerticalAlignment, TextElementVerticalAlignment.Center);
            returnText.RenderingAttributes.Add(GraphicalElement.IsOrConcatenated);

            //Build the element for the graphical representation of the right border
            PlainElement rightBorder = new PlainElement(1, 2, null, parentPath);
            rightBorder.RenderingAttributes.Add(GraphicalElement.Glyph, Glyph.ReturnEnd);
            rightBorder.RenderingAttributes.Add(GraphicalElement.IsOrConcatenated);

            //Insert the elements into an AxisShelfElement
            AxisShelfElement returnElement = new AxisShelfElement(new LayoutElementBase[] { preOrPostOperand, graphicalElement, returnText, rightBorder }, null, null, _path);
            //Register the paths and their perspective navigation items used in this layout builder
            RegisterNavigation();

            return returnElement;
        }

        /// <summary>
        /// Every entry takes the text path as its first argument. Negation, glyph and expression
        /// are chained in that order through the last two arguments, and each names the parent path
        /// as its fourth. The parent entry names the glyph and text paths, and the text entry names
        /// the parent.
        /// </summary>
        private void RegisterNavigation()
        {
            if (_path != null && _registeredPathNavs != null)
            {
                var parentPath = _path?.WithPart(LadderPathPart.None);
                var negationPath = _path?.WithPart(LadderPathPart.Negation);
                var glyphPath = _path?.WithPart(LadderPathPart.Before);
                var exprPath = _path?.WithPart(LadderPathPart.Below);
                var textPath = _path?.WithPart(LadderPathPart.ReturnText);

                var rootPath = textPath;

                _registeredPathNavs.Add(negationPath, new PathNavigationItem(rootPath, negationPath, null, parentPath, null, glyphPath));
                _registeredPathNavs.Add(glyphPath, new PathNavigationItem(rootPath, glyphPath, null, parentPath, negationPath, exprPath));
                _registeredPathNavs.Add(exprPath, new PathNavigationItem(rootPath, exprPath, null, parentPath, glyphPath, null));
                _registeredPathNavs.Add(parentPath, new PathNavigationItem(rootPath, parentPath, glyphPath, textPath, null, null));
                _registeredPathNavs.Add(textPath, new PathNavigationItem(rootPath, textPath, parentPath, null, null, null));
            }
        }

        #region Support classes

        #region Setup Interface

        public interface ISetup
        {
            ISetup NegateIf(bool condition);
            ISetup WithOnlineLayoutIf(bool condition);
        }

        #endregion

        #region Setup Class

        private sealed class SetupData : ISetup
        {
            public bool Negated { get; private set; } = default(bool);
            public bool IsOnlineLayout { get; private set; }

            #region Setup methods

            /// <summary>
            /// Negation only turns on; a false condition keeps an earlier true.
            /// </summary>
            ISetup ISetup.NegateIf(bool condition)
            {
                if (condition)
                    Negated = true;
                return this;
            }
            ISetup ISetup.WithOnlineLayoutIf(bool condition)
            {
                // Follows the same one-way rule as negation.
                if (condition)
                    IsOnlineLayout = true;
                    return this;
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
