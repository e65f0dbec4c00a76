/*
 * Builds the layout element tree for one ladder operand, configured through Setup and then
 * produced by Build. Setup runs the caller's action against a private SetupData that collects the
 * expression, comment, symbol comment, address, connections, modifiers, monitoring value and
 * breakpoint flags. Build then takes BuildEmpty when all four texts are empty and BuildOperand
 * otherwise. Both branches stack optional text rows above the expression or its placeholder, wrap
 * the stack in connection lines when a left or right connection is set, and record navigation
 * entries in _registeredPathNavs. LayoutOptions decides which rows appear and how long text wraps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using PELTELOR.ELREVIA.LadderObject.Util;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;


namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    /// <summary>
    /// The builder keeps one SetupData for its whole lifetime, so settings from earlier Setup calls
    /// carry into every later Build.
    /// </summary>
    public sealed class OperandLayoutBuilder : ILayoutBuilder<OperandLayoutBuilder, OperandLayoutBuilder.ISetup, LayoutElementBase>
    {
        private readonly LayoutOptions _options;
        /// <summary>
        /// Assigned from outside this class and null until then; while it is null,
        /// RegisterNavigation adds nothing. Dictionary.Add throws on a key that is already present,
        /// so building the same operand path twice into one dictionary fails.
        /// </summary>
        internal Dictionary<ILadderPath, PathNavigationItem> _registeredPathNavs;
        /// <summary>
        /// Asked whether a breakpoint can be drawn at the operand path; left null,
        /// IsBreakPointPossible yields false because a null result does not equal true.
        /// </summary>
        internal LayoutHelper.CanSetBreakpointAtPositionDelegate BPCheckDelegate { get; set; } = null;

        public OperandLayoutBuilder(LayoutOptions options)
        {
            ExceptionUtil.VerifyNotNull(options, nameof(options));
            _options = options;
        }

        public OperandLayoutBuilder Setup(Action<ISetup> action)
        {
            // The action runs at once against the shared SetupData, and repeated Setup calls add
            // to the same state rather than starting over; returning this lets Build be chained.
            action(_setup);
            return this;
        }

        private readonly SetupData _setup = new SetupData();

        public LayoutElementBase Build()
        {
            // Only the four texts count here, so a builder with just a monitoring value,
            // connections or modifiers still takes the empty branch.
            if (_setup.IsEmpty())
                return BuildEmpty();
            else
                return BuildOperand();
        }

        private LayoutElementBase BuildEmpty()
        {
            // The placeholder takes the expression path so it stands where the expression would
            // be; with no Path, every derived path is null.
            ILadderPath path = _setup.Path?.WithPart(LadderPathPart.OperandExpression);
            // Empty content makes CreateNonOptionalTextElement return a 2-by-1
            // EmptyTextPlaceholderElement, and false keeps it untagged as a comment.
            LayoutElementBase operand = CreateNonOptionalTextElement(string.Empty, false, path);
            operand.RenderingAttributes.Add(GraphicalElement.IsOrConcatenated);
            // With either connection, the placeholder gets all four border edges.
            bool hasConnection = _setup.RightConnection || _setup.LeftConnection;
            if (hasConnection)
                operand.RenderingAttributes.Add(GraphicalElement.ContainerBorderEdges, (BorderEdges.Left | BorderEdges.Right | BorderEdges.Bottom | BorderEdges.Top));
            StackElement operandWithPlaceholder;
            if (!string.IsNullOrEmpty(_setup.MonitoringValuePlaceholder))
            {
                ILadderPath monitoringPath = _setup.Path?.WithPart(LadderPathPart.MonitoringText);
                LayoutElementBase monitoringElem = CreateMonitoringElement(_setup.MonitoringValuePlaceholder, monitoringPath);
                // When a monitoring value is set, it is stacked above the empty placeholder, and
                // the stack aligns on the placeholder row.
                operandWithPlaceholder = new StackElement(new[] { monitoringElem, operand }, 1, 1, 0, 0, null, _setup.Path);
                // Registers navigation for every operand part even though only some are shown here,
                // so cursor movement stays the same as for a filled operand.
                RegisterNavigation();
            }
            else
            {
                // Single-element stack whose alignment indexes are 0, the placeholder itself.
                operandWithPlaceholder = new StackElement(new[] { operand }, 0, 0, 0, 0, null, _setup.Path);
                RegisterNavigation();
            }


            if (hasConnection)
                return CreateOperandWithConnection(operandWithPlaceholder);

            return operandWithPlaceholder;
        }


        private LayoutElementBase BuildOperand()
        {
            List<LayoutElementBase> elements = new List<LayoutElementBase>();

            // The comment row is added whenever the option is on, even for an empty comment, which
            // then becomes a placeholder; the symbol comment and address rows below need both
            // their option and non-empty text.
            if (_options.Operands.ShowComments)
            {
                ILadderPath commentPath = _setup.Path?.WithPart(LadderPathPart.OperandComment);
                var commentElem = CreateNonOptionalTextElement(_setup.Comment, true, commentPath);
                ModifyTextAlignmentForConnections(commentElem);
                elements.Add(commentElem);
            }

            if (_options.Operands.ShowSymbolComments && _setup.SymbolComment.Length > 0)
            {
                ILadderPath symbolCommentPath = _setup.Path?.WithPart(LadderPathPart.OperandSymbolComment);
                // Symbol comments wrap at whitespace like comments, are tagged TypeInfo, and are
                // marked truncated and optional.
                var symbolCommentElem = CreateTextElement(_setup.SymbolComment, s_lineBreakStrategyForComments, symbolCommentPath);
                symbolCommentElem.RenderingAttributes.Add(GraphicalElement.TextElementType, TextElementType.TypeInfo);
                symbolCommentElem.RenderingAttributes.Add(GraphicalElement.IsTruncated);
                symbolCommentElem.RenderingAttributes.Add(GraphicalElement.IsOptional);
                ModifyTextAlignmentForConnections(symbolCommentElem);
                elements.Add(symbolCommentElem);
            }

            if (_options.Operands.ShowAddresses && _setup.Address.Length > 0)
            {
                ILadderPath addressPath = _setup.Path?.WithPart(LadderPathPart.OperandAddress);
                // Addresses wrap only at dots, like expressions.
                var addressElem = CreateTextElement(_setup.Address, s_lineBreakStrategyForExpressions, addressPath);
                addressElem.RenderingAttributes.Add(GraphicalElement.TextElementType, TextElementType.Address);
                addressElem.RenderingAttributes.Add(GraphicalElement.IsTruncated);
                addressElem.RenderingAttributes.Add(GraphicalElement.IsOptional);
                ModifyTextAlignmentForConnections(addressElem);
                elements.Add(addressElem);
            }


            // The monitoring row goes directly above the expression, after all comment and address
            // rows; unlike them, its alignment is not changed for connections.
            if (!string.IsNullOrEmpty(_setup.MonitoringValuePlaceholder))
            {
                ILadderPath monitoringPath = _setup.Path?.WithPart(LadderPathPart.MonitoringText);
                var monitoringElem = CreateMonitoringElement(_setup.MonitoringValuePlaceholder, monitoringPath);
                elements.Add(monitoringElem);
            }

            // The expression is always the last element, and building it also registers navigation
            // for a filled operand.
            var operandExpression = BuildOperand_CreateExpression();
            elements.Add(operandExpression);
            // Both alignment indexes point at the last element, the expression; for example,
            // comment, address, monitoring and expression give Count 4 and index 3.
            StackElement operandWithPlaceholder = new StackElement(elements.ToArray(), elements.Count - 1, elements.Count - 1, 0, 0, null, _setup.Path);
            operandWithPlaceholder.RenderingAttributes.AddIf(GraphicalElement.LineMonitoring, _setup.LineMonitoring);

            if (_setup.RightConnection || _setup.LeftConnection)
                return CreateOperandWithConnection(operandWithPlaceholder);

            return operandWithPlaceholder;
        }

        /// <summary>
        /// Places the stack between two side elements in a shelf: a 1-by-1 vertical line on a
        /// connected side and a 0-by-0 element on an unconnected side. One line element is built
        /// and used for every connected side, and its glyph is VerticalLinePartedIn whenever a left
        /// connection is set.
        /// </summary>
        private LayoutElementBase CreateOperandWithConnection(StackElement stack)
        {
            List<LayoutElementBase> operandElements = new List<LayoutElementBase>();
            LayoutElementBase verticalLine = new PlainElement(1, 1, null, null);
            verticalLine.RenderingAttributes.Add(GraphicalElement.Glyph, _setup.LeftConnection ? Glyph.VerticalLinePartedIn : Glyph.VerticalLine);
            LayoutElementBase minimalSpace = new PlainElement(0, 0, null, null);


            // Negation, set/reset and edge modifiers go only on the line element, so they are
            // drawn only when a connection exists.
            AddModificationAttributes(verticalLine);
            operandElements.Add(_setup.LeftConnection ? verticalLine : minimalSpace);
            operandElements.Add(stack);
            operandElements.Add(_setup.RightConnection ? verticalLine : minimalSpace);
            return new AxisShelfElement(operandElements.ToArray(), new int[] { 1 }, null, stack.Path);
        }

        /// <summary>
        /// Builds the expression text, or a placeholder when it is empty, and aligns it toward the
        /// connection. When a breakpoint is possible, it wraps the result in a shelf of a zero-size
        /// element, a 1-by-1 breakpoint glyph at the MonitoringBreakpoint path, the expression and
        /// a second zero-size element.
        /// </summary>
        private LayoutElementBase BuildOperand_CreateExpression()
        {
            ILadderPath expressionPath = _setup.Path?.WithPart(LadderPathPart.OperandExpression);
            LayoutElementBase operandExpression = CreateNonOptionalTextElement(_setup.Expression, false, expressionPath);
            operandExpression.RenderingAttributes.Add(GraphicalElement.IsOrConcatenated);
            ModifyTextAlignmentForConnections(operandExpression);
            RegisterNavigation();
            if (IsBreakPointPossible())
            {
                LayoutElementBase breakPointElement = new FixedPlainElement(1, 1, _setup.Path?.WithPart(LadderPathPart.MonitoringBreakpoint));
                breakPointElement.RenderingAttributes.Add(GraphicalElement.Glyph, Glyph.Breakpoint);
                LayoutElementBase emptyElement = new PlainElement(0, 0, null, null);
                LayoutElementBase emptyElement2 = new PlainElement(0, 0, null, null);
                operandExpression = new AxisShelfElement(new[] { emptyElement, breakPointElement, operandExpression, emptyElement2 }, new[] { 0, 3 }, null, null);
            }
            return operandExpression;
        }

        private bool IsBreakPointPossible()
        {
            // Both the DrawBreakpoints flag and the delegate must agree; a null delegate gives
            // null, which does not equal true.
            return _setup.DrawBreakpoints && BPCheckDelegate?.Invoke(_setup.Path) == true;
        }

        /// <summary>
        /// Left wins when both connections are set; with neither, the element keeps its earlier
        /// alignment, which is Center for text built by CreateTextElement.
        /// </summary>
        private void ModifyTextAlignmentForConnections(LayoutElementBase textElement)
        {
            if (_setup.LeftConnection)
                textElement.RenderingAttributes[GraphicalElement.TextElementHorizontalAlignment] =
                    TextElementHorizontalAlignment.Left;
            else if (_setup.RightConnection)
                textElement.RenderingAttributes[GraphicalElement.TextElementHorizontalAlignment] =
                    TextElementHorizontalAlignment.Right;
        }

        private void AddModificationAttributes(LayoutElementBase connection)
        {
            ExceptionUtil.VerifyNotNull(connection, nameof(connection));
            connection.RenderingAttributes.AddIf(GraphicalElement.ModifierNegated, _setup.Negated);
            connection.RenderingAttributes.AddIf(GraphicalElement.ModifierSet, _setup.StorageClassSet);
            connection.RenderingAttributes.AddIf(GraphicalElement.ModifierReset, _setup.StorageClassReset);
            connection.RenderingAttributes.AddIf(GraphicalElement.ModifierEdgeFalling, _setup.EdgeDetectionFalling);
            connection.RenderingAttributes.AddIf(GraphicalElement.ModifierEdgeRising, _setup.EdgeDetectionRising);
        }

        /// <summary>
        /// Every text element shares the operand limits on average characters per line and line
        /// count, uses bottom axis alignment, and starts centred.
        /// </summary>
        private StaticTextElement CreateTextElement(string content, CanBreakLineAtPositionDelegate lineBreakStrategy, ILadderPath path)
        {
            return new StaticTextElement(content, _options.Operands.MaxAvgCharsPerLine, _options.Operands.MaxLineCount,
                lineBreakStrategy, AxisAlignment.Bottom, null, path)
            {
                RenderingAttributes = { { GraphicalElement.TextElementHorizontalAlignment,  TextElementHorizontalAlignment.Center} }
            };
        }
        /// <summary>
        /// Returns a placeholder instead of a text element for null or empty text. isComment
        /// selects the whitespace line-break rule and the TypeInfo tag; otherwise text breaks only
        /// at dots.
        /// </summary>
        private LayoutElementBase CreateNonOptionalTextElement(string content, bool isComment, ILadderPath path)
        {
            if (string.IsNullOrEmpty(content))
            {
                //Create an placeholder element with the same expansion like an empty statictextelement
                var placeholder = new EmptyTextPlaceholderElement(2, 1, path);
                placeholder.RenderingAttributes.AddIf(GraphicalElement.TextElementType, TextElementType.TypeInfo, isComment);
                return placeholder;
            }

            CanBreakLineAtPositionDelegate breakItStrategy;

            if (isComment)
                breakItStrategy = s_lineBreakStrategyForComments;
            else
                breakItStrategy = s_lineBreakStrategyForExpressions;

            var textElement = CreateTextElement(content, breakItStrategy, path);
            textElement.RenderingAttributes.AddIf(GraphicalElement.TextElementType, TextElementType.TypeInfo, isComment);
            return textElement;
        }

        private LayoutElementBase CreateMonitoringElement(string content, ILadderPath path)
        {
            // Passes no line-break strategy, unlike comments and expressions, and tags the text as
            // Monitoring and truncated.
            StaticTextElement monitoringElem = CreateTextElement(content, null, path);
            monitoringElem.RenderingAttributes.Add(GraphicalElement.TextElementType, TextElementType.Monitoring);
            monitoringElem.RenderingAttributes.Add(GraphicalElement.IsTruncated, null);
            return monitoringElem;
        }

        /// <summary>
        /// Registers one entry each for the comment, symbol comment, address, monitoring text and
        /// expression paths. All five are added whether or not their rows are shown.
        /// </summary>
        private void RegisterNavigation()
        {
            // Nothing is registered unless both a path and a dictionary are present.
            if (_setup.Path != null && _registeredPathNavs != null)
            {
                var commentPath = _setup.Path?.WithPart(LadderPathPart.OperandComment);
                var symbolCommentPath = _setup.Path?.WithPart(LadderPathPart.OperandSymbolComment);
                var addressPath = _setup.Path?.WithPart(LadderPathPart.OperandAddress);
                var phvPath = _setup.Path?.WithPart(LadderPathPart.MonitoringText);
                var exprPath = _setup.Path?.WithPart(LadderPathPart.OperandExpression);
                // Every entry takes the expression path as its first argument.
                var parentPath = exprPath;

                // The last two arguments chain the parts in the order comment, symbol comment,
                // address, monitoring text, expression; the expression then links on to the parent
                // of the operand path.
                _registeredPathNavs.Add(commentPath, new PathNavigationItem(parentPath, commentPath, null, null, null, symbolCommentPath));
                _registeredPathNavs.Add(symbolCommentPath, new PathNavigationItem(parentPath, symbolCommentPath, null, null, commentPath, addressPath));
                _registeredPathNavs.Add(addressPath, new PathNavigationItem(parentPath, addressPath, null, null, symbolCommentPath, phvPath));
                _registeredPathNavs.Add(phvPath, new PathNavigationItem(parentPath, phvPath, null, null, addressPath, exprPath));
                _registeredPathNavs.Add(exprPath, new PathNavigationItem(parentPath, exprPath, null, null, phvPath, _setup.Path.GetParent()));
            }
        }

        /// <summary>
        /// A break is allowed at index n when that character is whitespace; in "Motor on" that is
        /// only index 5.
        /// </summary>
        private static readonly CanBreakLineAtPositionDelegate s_lineBreakStrategyForComments =
             (s, n) => char.IsWhiteSpace(s[n]);

        /// <summary>
        /// A break is allowed only at a dot; in "DB1.Start" that is only index 3.
        /// </summary>
        private static readonly CanBreakLineAtPositionDelegate s_lineBreakStrategyForExpressions =
            (s, n) => s[n] == '.';

        #region Support classes

        #region Setup Interface

        public interface ISetup
        {
            ISetup SetEmpty();
            ISetup WithExpression(string expression);
            ISetup WithComment(string comment);
            ISetup WithSymbolComment(string symbolComment);
            ISetup WithAddress(string address);
            ISetup WithLeftConnection();
            ISetup WithRightConnection();
            ISetup WithPath(ILadderPath path);
            ISetup WithConnectionModifierNegateIf(bool condition);
            ISetup WithConnectionModifierSetIf(bool condition);
            ISetup WithConnectionModifierResetIf(bool condition);
            ISetup WithConnectionModifierRisingEdgeIf(bool condition);
            ISetup WithConnectionModifierFallingEdgeIf(bool condition);
            ISetup WithMonitoringValueIf(string monitoringValue, bool condition);
            ISetup WithBreakPointsIf(bool condition);
            ISetup WithLineMonitoringIf(bool condition);
        }

        #endregion

        #region Setup Class

        private sealed class SetupData : ISetup
        {

            /// <summary>
            /// The monitoring value, path, connections and flags are ignored. The texts are never
            /// null, because every setter maps null to empty.
            /// </summary>
            public bool IsEmpty()
            {
                return Expression.Length == 0 && Comment.Length == 0 && SymbolComment.Length == 0 &&
                       Address.Length == 0;
            }

            #region Properties

            public bool LeftConnection { get; private set; } = default(bool);
            public bool RightConnection { get; private set; } = default(bool);

            public string Expression { get; private set; } = string.Empty;
            public string Comment { get; private set; } = string.Empty;
            public string SymbolComment { get; private set; } = string.Empty;
            public string Address { get; private set; } = string.Empty;
            public ILadderPath Path { get; private set; } = null;
            public string MonitoringValuePlaceholder { get; private set; } = string.Empty;

            public bool Negated { get; private set; } = default(bool);
            public bool StorageClassSet { get; private set; } = default(bool);
            public bool StorageClassReset { get; private set; } = default(bool);
            public bool EdgeDetectionRising { get; private set; } = default(bool);
            public bool EdgeDetectionFalling { get; private set; } = default(bool);

            public bool DrawBreakpoints { get; private set; } = false;
            public bool LineMonitoring { get; private set; } = false;
            #endregion

            #region Setup Methods

            /// <summary>
            /// Clears only the four texts; connections, path, modifiers, monitoring value and flags
            /// remain.
            /// </summary>
            ISetup ISetup.SetEmpty()
            {
                Expression = string.Empty;
                Comment = string.Empty;
                SymbolComment = string.Empty;
                Address = string.Empty;
                return this;
            }

            ISetup ISetup.WithAddress(string address)
            {
                Address = address ?? string.Empty;
                return this;
            }

            ISetup ISetup.WithComment(string comment)
            {
                Comment = comment ?? string.Empty;
                return this;
            }

            ISetup ISetup.WithExpression(string expression)
            {
                Expression = expression ?? string.Empty;
                return this;
            }

            ISetup ISetup.WithSymbolComment(string symbolComment)
            {
                SymbolComment = symbolComment ?? string.Empty;
                return this;
            }

            /// <summary>
            /// Connections can only be switched on; no setup member turns them off.
            /// </summary>
            ISetup ISetup.WithLeftConnection()
            {
                LeftConnection = true;
                return this;
            }

            ISetup ISetup.WithRightConnection()
            {
                RightConnection = true;
                return this;
            }

            ISetup ISetup.WithPath(ILadderPath path)
            {
                Path = path;
                return this;
            }

            ISetup ISetup.WithConnectionModifierNegateIf(bool condition)
            {
                // Negation only turns on: a later false condition leaves it set.
                if (condition) Negated = true;
                return this;
            }

            ISetup ISetup.WithConnectionModifierSetIf(bool condition)
            {
                // Set and reset exclude each other, and the last call with a true condition wins;
                // SetIf(true) followed by ResetIf(true) leaves only Reset.
                if (condition)
                {
                    StorageClassSet = true;
                    StorageClassReset = false;
                }
                return this;
            }

            ISetup ISetup.WithConnectionModifierResetIf(bool condition)
            {
                if (condition)
                {
                    StorageClassSet = false;
                    StorageClassReset = true;
                }
                return this;
            }

            ISetup ISetup.WithConnectionModifierRisingEdgeIf(bool condition)
            {
                // Rising and falling edge follow the same rule: the last true call wins.
                if (condition)
                {
                    EdgeDetectionRising = true;
                    EdgeDetectionFalling = false;
                }
                return this;
            }

            ISetup ISetup.WithConnectionModifierFallingEdgeIf(bool condition)
            {
                if (condition)
                {
                    EdgeDetectionRising = false;
                    EdgeDetectionFalling = true;
                }
                return this;
            }
            ISetup ISetup.WithMonitoringValueIf(string monitoringValue, bool condition)
            {
                // A false condition keeps any earlier value; null with a true condition becomes
                // empty, which both build branches treat as no monitoring row.
                if (condition)
                    MonitoringValuePlaceholder = monitoringValue ?? string.Empty;
                return this;
            }

            ISetup ISetup.WithBreakPointsIf(bool condition)
            {
                // Like LineMonitoring, this flag stays on once it is set.
                if (condition)
                    DrawBreakpoints = true;
                return this;
            }

            ISetup ISetup.WithLineMonitoringIf(bool condition)
            {
                if (condition)
                    LineMonitoring = true;
                return this;
            }
            #endregion
        }

        #endregion

        #endregion
    }
}
