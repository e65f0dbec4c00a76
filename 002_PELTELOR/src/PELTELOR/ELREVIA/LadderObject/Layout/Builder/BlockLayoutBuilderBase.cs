/*
 * Builds the layout element trees for the pin columns of a ladder block. Each input or output is
 * described through the fluent InputsOutputsSetupData and InputOutputSetupData setup.
 * CreateOperands then turns that list into a stack of connection rows, and CreateVarTexts builds a
 * matching stack of pin-name texts whose heights follow those rows. While each row is built,
 * CreateOperandsWithPosition records navigation entries in _registeredPathNavs that link the
 * operand, its pin, the block and the neighbouring pins. CreateSockets then marks the rows that
 * have neither an operand nor a prebuilt variable. BPCheckDelegate is shared state: it is copied
 * into pin and operand builders when they are created, and copied again when the rows are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    using _Ge = RenderingAttributes.GraphicalElement;
    using _Gb = RenderingAttributes.Glyph;
    using _Tha = RenderingAttributes.TextElementHorizontalAlignment;
    using _Tva = RenderingAttributes.TextElementVerticalAlignment;

    /// <summary>
    /// Shared helpers for block layout builders: operand rows, pin-name texts, sockets and
    /// navigation registration.
    /// </summary>
    public abstract class BlockLayoutBuilderBase
    {
        #region Operands Creation
        /// <summary>
        /// Returns one stack row per pin, in setup order, with an alignment row in front when type
        /// is given. The resulting offset (0 or 1) must also be passed as startoffSet to
        /// CreateVarTexts and as operandStackOffset to CreateSockets, so that row indices line up.
        /// otherOperands is passed to SizeSyncInfo.ForWidth so this stack's width can follow it.
        /// </summary>
        internal StackElement CreateOperands(
            LayoutElementBase type,
            InputsOutputsSetupData inputsOutputs,
            _Gb connectionGlyph,
            LadderPathPart part,
            LayoutOptions options,
            StackElement otherOperands = null)
        {
            var operands = new List<LayoutElementBase>();

            var operandsStackOffset = 0;
            if (type != null)
            {
                // An empty placeholder whose height follows the type element, so the first pin row
                // starts below it.
                var instanceNameAlign = new PlainElement(0, 0, SizeSyncInfo.ForHeight(type));
                operands.Add(instanceNameAlign);

                // Every later index into this stack must add this offset to skip the placeholder.
                operandsStackOffset = 1;
            }

            for (var i = 0; i < inputsOutputs.List.Count; i++)
            {
                var inputOutput = inputsOutputs.List[i];
                // Overwrites any delegate copied in at Add time with this builder's current one,
                // so breakpoint checks use the delegate in place at build time.
                inputOutput.BPCheckDelegate = BPCheckDelegate;

                // Null when the pin has no path; the connection modifier then carries no path
                // either.
                var path = inputOutput.Path?.WithPart(part);
                var connectionModifier = new PlainElement(0.5f, 1f, path: path);
                connectionModifier.RenderingAttributes.Add(_Ge.Glyph, connectionGlyph);

                AddModifierLayoutAttributes(inputOutput.RenderingAttributes, connectionModifier);

                var operandsPath = inputOutput.Path?.WithPart(LadderPathPart.OperandExpression);
                var childe = CreateOperandsWithPosition(
                    connectionGlyph,
                    operandsPath,
                    inputOutput,
                    connectionModifier,
                    options,
                    out var positionIndex);
                // The shelf stretches only the connection element, whose index
                // CreateOperandsWithPosition reports.
                var operand = new AxisShelfElement(childe, new[] { positionIndex });
                operands.Add(operand);
            }

            // With no pins, a filler of width 1 keeps the stack from being empty.
            if (!inputsOutputs.List.Any())
            {
                var fillElement = new PlainElement(1, 0);
                operands.Add(fillElement);
            }

            return new StackElement(operands.ToArray(), operandsStackOffset, operandsStackOffset, 0, 0,
                SizeSyncInfo.ForWidth(otherOperands));
        }

        private void AddModifierLayoutAttributes(IDictionary<RenderingAttributes.GraphicalElement, object> attributes, LayoutElementBase element)
        {
            if (attributes == null)
                return;

            foreach (var attribute in attributes)
                element.RenderingAttributes.Add(attribute.Key, attribute.Value);
        }

        /// <summary>
        /// Orders the row so that the connection element sits on the outer side: inputs put it
        /// first and the modifier last, and outputs reverse that order. When the pin has an operand
        /// or a prebuilt variable, a position element for pathBeforeOrAfter goes between the two.
        /// stretchIndex always points at the connection element: 0 for an input, and for an output
        /// 2 with a variable or 1 without.
        /// </summary>
        internal LayoutElementBase[] CreateOperandsWithPosition(RenderingAttributes.Glyph connectionGlyph, ILadderPath pathBeforeOrAfter, InputOutputSetupData inputOutput, PlainElement connectionModifier, LayoutOptions options, out int stretchIndex)
        {
            var connectionElement = GetConnectionElement(connectionGlyph, inputOutput, options, out var isInOutVar);

            var pathElement = LayoutHelper.BuildPlainPositionElement(pathBeforeOrAfter);
            LayoutElementBase[] childs;
            bool isInput;
            if (isInOutVar)
            {
                if (connectionGlyph == RenderingAttributes.Glyph.InputConnection)
                {
                    stretchIndex = 0;
                    isInput = true;
                    childs = new LayoutElementBase[] { connectionElement, pathElement, connectionModifier };
                }
                else
                {
                    stretchIndex = 2;
                    isInput = false;
                    childs = new LayoutElementBase[] { connectionModifier, pathElement, connectionElement };
                }
            }
            else
            {
                if (connectionGlyph == RenderingAttributes.Glyph.InputConnection)
                {
                    stretchIndex = 0;
                    isInput = true;
                    childs = new LayoutElementBase[] { connectionElement, connectionModifier };
                }
                else
                {
                    stretchIndex = 1;
                    isInput = false;
                    childs = new LayoutElementBase[] { connectionModifier, connectionElement };
                }
            }
            // Nothing is registered when the path or _registeredPathNavs is null.
            RegisterNavigation(pathBeforeOrAfter, isInput, isInOutVar);
            return childs;
        }

        /// <summary>
        /// An operand builder wins over a prebuilt variable, which wins over a bare glyph. Only the
        /// bare glyph case reports isInOutVar as false.
        /// </summary>
        private LayoutElementBase GetConnectionElement(RenderingAttributes.Glyph connectionGlyph, InputOutputSetupData inputOutput, LayoutOptions options, out bool isInOutVar)
        {
            isInOutVar = true;
            LayoutElementBase connectionElement;
            if (inputOutput.Operand != null)
            {
                var operandBuildSvc = new VariableLayoutBuilder(options);
                var ioVarBuilder = inputOutput.Operand;
                // Gives the operand builder the current delegate before it builds, replacing the
                // one it was given in WithOperand.
                ioVarBuilder.BPCheckDelegate = BPCheckDelegate;

                // The operand is built first and then wrapped by a VariableLayoutBuilder that uses
                // the same options.
                operandBuildSvc.Setup(b => { b.WithOperand(ioVarBuilder.Build()); });
                connectionElement = operandBuildSvc.Build();
            }
            else if (inputOutput.PreBuiltInOutVariable != null)
            {
                connectionElement = inputOutput.PreBuiltInOutVariable;
            }
            else
            {
                // A bare glyph element with the same 0.5 by 1 size as the connection modifier.
                connectionElement = new PlainElement(0.5f, 1f, null, null);
                connectionElement.RenderingAttributes.Add(_Ge.Glyph, connectionGlyph);
                isInOutVar = false;
            }

            return connectionElement;
        }
        #endregion

        #region Var Texts Creation
        /// <summary>
        /// Decides, for each path, whether a monitoring breakpoint marker is shown; when null, no
        /// marker is ever shown.
        /// </summary>
        internal LayoutHelper.CanSetBreakpointAtPositionDelegate BPCheckDelegate { get; set; }

        /// <summary>
        /// Builds one name text per pin, each with its height synced to operands row i +
        /// startoffSet. startoffSet must therefore equal the offset CreateOperands used, which is 1
        /// when a type row was added. left selects left or right text alignment and also the side
        /// on which the breakpoint marker is placed.
        /// </summary>
        internal StackElement CreateVarTexts(bool left, InputsOutputsSetupData inputsOutputs, StackElement operands, LadderPathPart part, int startoffSet = 0, StackElement otherVarTexts = null)
        {
            var varTexts = new ContainerElementBase[inputsOutputs.List.Count];
            for (var i = 0; i < varTexts.Length; ++i)
            {
                var inOut = inputsOutputs.List[i];
                var curVarTextPath = inOut.Path?.WithPart(part);

                // For example, with a type row, pin 0's text follows operands child 1.
                var varText = CreateUnrestrictedText(inOut.Name, AxisAlignment.Bottom, GetChildAt(operands, i + startoffSet), curVarTextPath);
                varText.RenderingAttributes.AddIf(_Ge.TextElementHorizontalAlignment, _Tha.Left, left);
                varText.RenderingAttributes.AddIf(_Ge.TextElementHorizontalAlignment, _Tha.Right, !left);
                varText.RenderingAttributes.Add(_Ge.TextElementVerticalAlignment, _Tva.Bottom);
                varText.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Description, null);

                if (IsBreakPointPossible(inOut.Path))
                {
                    // A fixed 1 by 1 horizontal line addressed by the pin path with the
                    // MonitoringBreakpoint part.
                    var breakpoint = new FixedPlainElement(width: 1, height: 1, path: inOut.Path?.WithPart(LadderPathPart.MonitoringBreakpoint));
                    breakpoint.RenderingAttributes.Add(_Ge.Glyph, RenderingAttributes.Glyph.LineHorizontal);

                    var afterBreakpoint = new PlainElement();

                    // The breakpoint marker sits between the name and a trailing filler. The
                    // layout is mirrored for the right side, so the stretch indices are mirrored
                    // too: {0,2} on the left and {2,0} on the right.
                    if (left)
                    {
                        varTexts[i] = new AxisShelfElement(new LayoutElementBase[] { varText, breakpoint, afterBreakpoint }, new[] { 0, 2 });
                    }
                    else
                    {
                        varTexts[i] = new AxisShelfElement(new LayoutElementBase[] { afterBreakpoint, breakpoint, varText }, new[] { 2, 0 });
                    }
                }
                else
                {
                    varTexts[i] = new AxisShelfElement(new[] { varText }, new int[] { 0 });
                }
            }

            // An empty pin list yields a single empty element, so the stack always has a child.
            var childs = varTexts.Length > 0
              ? (LayoutElementBase[])varTexts
              : new[] { new PlainElement() };
            return new StackElement(childs, 0, 0, 0, 0, SizeSyncInfo.ForWidth(otherVarTexts));
        }

        private bool IsBreakPointPossible(ILadderPath path)
        {
            if (BPCheckDelegate == null) return false;
            return BPCheckDelegate(path);
        }
        #endregion

        #region Complex Pin Setup Handling
        /// <summary>
        /// Collects pins in the order Add is called; a pin's index in List, plus the stack offset,
        /// is its row in the operand and text stacks.
        /// </summary>
        public class InputsOutputsSetupData : IInputsOutputsSetup
        {
            private readonly Func<InputOutputSetupData> _createInputOutput;

            public InputsOutputsSetupData(LayoutOptions options, Func<LayoutOptions, InputOutputSetupData> createInputOutput)
            {
                // Captures options so that every pin created by Add uses the same layout options.
                _createInputOutput = () => { return createInputOutput(options); };
            }

            public List<InputOutputSetupData> List { get; } = new List<InputOutputSetupData>();
            public IInputsOutputsSetup Add(Action<IInputOutputSetup> setup)
            {
                var data = _createInputOutput.Invoke();
                // Copied before setup runs, so a WithOperand call inside setup can pass the
                // delegate on to the operand builder.
                data.BPCheckDelegate = BPCheckDelegate;

                setup.Invoke(data);
                List.Add(data);

                return this;
            }

            internal LayoutHelper.CanSetBreakpointAtPositionDelegate BPCheckDelegate { get; set; }
        }

        /// <summary>
        /// Fluent description of one pin. The last call to each With method wins, and Name is never
        /// null.
        /// </summary>
        public abstract class InputOutputSetupData : IInputOutputSetup
        {
            private readonly LayoutOptions _options;
            public string Name { get; private set; } = string.Empty;

            public OperandLayoutBuilder Operand { get; private set; }
            public LayoutElementBase PreBuiltInOutVariable { get; private set; }
            public ILadderPath Path { get; private set; }
            public IDictionary<RenderingAttributes.GraphicalElement, object> RenderingAttributes { get; private set; }

            internal LayoutHelper.CanSetBreakpointAtPositionDelegate BPCheckDelegate { get; set; }
            protected abstract void InitializeOperand(OperandLayoutBuilder.ISetup setup);

            protected InputOutputSetupData(LayoutOptions options)
            {
                _options = options;
            }

            public IInputOutputSetup WithName(string name)
            {
                Name = name ?? string.Empty;
                return this;
            }
            /// <summary>
            /// InitializeOperand runs before the caller's setup, so the subclass's side connection
            /// is applied first and the caller's settings follow. A second call replaces the
            /// previous operand builder.
            /// </summary>
            public IInputOutputSetup WithOperand(Action<OperandLayoutBuilder.ISetup> setup)
            {
                Operand = new OperandLayoutBuilder(_options) { BPCheckDelegate = BPCheckDelegate };
                Operand.Setup(s =>
                {
                    InitializeOperand(s);
                    setup(s);
                });
                return this;
            }
            public IInputOutputSetup WithRenderingAttributes(IDictionary<RenderingAttributes.GraphicalElement, object> attributes)
            {
                RenderingAttributes = attributes;
                return this;
            }
            public IInputOutputSetup WithPath(ILadderPath path)
            {
                Path = path;
                return this;
            }
            public IInputOutputSetup WithPrebuiltInOutVariable(LayoutElementBase preBuiltElement)
            {
                PreBuiltInOutVariable = preBuiltElement;
                return this;
            }
        }
        internal class InputSetupData : InputOutputSetupData
        {
            public InputSetupData(LayoutOptions options) : base(options)
            { }
            /// <summary>
            /// Input operands are set up with a right-hand connection.
            /// </summary>
            protected override void InitializeOperand(OperandLayoutBuilder.ISetup setup)
            {
                setup.WithRightConnection();
            }
        }

        internal class OutputSetupData : InputOutputSetupData
        {
            public OutputSetupData(LayoutOptions options) : base(options)
            { }
            /// <summary>
            /// Output operands are set up with a left-hand connection.
            /// </summary>
            protected override void InitializeOperand(OperandLayoutBuilder.ISetup setup)
            {
                setup.WithLeftConnection();
            }
        }

        public interface IInputsOutputsSetup
        {
            IInputsOutputsSetup Add(Action<IInputOutputSetup> setup);
        }
        public interface IInputOutputSetup
        {
            IInputOutputSetup WithName(string name);
            IInputOutputSetup WithOperand(Action<OperandLayoutBuilder.ISetup> setup);
            IInputOutputSetup WithRenderingAttributes(IDictionary<_Ge, object> attributes);
            IInputOutputSetup WithPath(ILadderPath path);
            IInputOutputSetup WithPrebuiltInOutVariable(LayoutElementBase preBuiltElement);
        }

        /// <summary>
        /// Makes a socket for each pin that has neither an operand nor a prebuilt variable,
        /// pointing at operand row i + operandStackOffset; containsComplexExpressions reports
        /// whether any socket was made. For example, pins [operand, none, none] with offset 1 give
        /// sockets at rows 2 and 3.
        /// </summary>
        internal LayoutElementPath[] CreateSockets(List<InputOutputSetupData> inputsOutputs, LayoutElementBase entireBlock, LayoutElementBase entireBlockWithoutInstance, StackElement operands, int operandStackOffset, out bool containsComplexExpressions)
        {
            var sockets = new List<LayoutElementPath>();
            containsComplexExpressions = false;
            for (var i = 0; i < inputsOutputs.Count; i++)
            {
                var currentIoData = inputsOutputs[i];
                if (IsComplexPinSetup(currentIoData))
                {
                    var socket = new LayoutElementPath(entireBlock, entireBlockWithoutInstance, operands, operands.ElementAt(i + operandStackOffset));
                    sockets.Add(socket);
                    containsComplexExpressions = true;
                }
            }
            return sockets.ToArray();
        }

        /// <summary>
        /// True only when both Operand and PreBuiltInOutVariable are null, which is the same case
        /// in which GetConnectionElement draws a bare glyph.
        /// </summary>
        internal static bool IsComplexPinSetup(InputOutputSetupData setup)
        {
            if (setup.Operand == null && setup.PreBuiltInOutVariable == null) return true;
            return false;
        }

        /// <summary>
        /// Returns a single socket at the first row after the offset, whatever the pins are.
        /// </summary>
        internal static LayoutElementPath[] CreateDummySocket(LayoutElementBase entireBlock, LayoutElementBase entireBlockWithoutInstance, StackElement operands, int operandStackOffset)
        {
            var sockets = new List<LayoutElementPath>();
            var socket = new LayoutElementPath(entireBlock, entireBlockWithoutInstance, operands, operands.ElementAt(operandStackOffset));
            sockets.Add(socket);
            return sockets.ToArray();
        }
        #endregion

        #region Utility
        internal static LayoutElementBase GetChildAt(ContainerElementBase container, int index)
        {
            return (LayoutElementBase)container.ElementAt(index);
        }


        /// <summary>
        /// Applies no limit on line length, line count or line breaks; the height is synced to
        /// heightSyncElement.
        /// </summary>
        internal static StaticTextElement CreateUnrestrictedText(string content, AxisAlignment axisAlignment, LayoutElementBase heightSyncElement, ILadderPath path)
        {
            return new StaticTextElement(content,
              maxAvgCharsPerLine: null, maxLineCount: null,
              canBreakLineAtPosition: null, axisAlignment: axisAlignment,
              sizeSyncInfo: SizeSyncInfo.ForHeight(heightSyncElement),
              path: path);
        }

        /// <summary>
        /// Navigation entries keyed by path; while this is null, nothing is registered.
        /// Dictionary.Add throws on a duplicate key, so each pin path can be registered only once
        /// per dictionary.
        /// </summary>
        internal Dictionary<ILadderPath, PathNavigationItem> _registeredPathNavs;

        /// <summary>
        /// path is the pin path with the OperandExpression part, and varPath is the same element
        /// with the BlockInput or BlockOutput part. Every entry uses varPath as its default
        /// element. Up and down point at the previous and next sibling with the same part.
        /// </summary>
        private void RegisterNavigation(ILadderPath path, bool isInput, bool isInOutVar)
        {
            if (path != null && _registeredPathNavs != null)
            {
                var paramPath = path;

                var defaultNavigationObj = paramPath.WithoutPart();
                var varPath = isInput ? path.WithoutPart().WithPart(LadderPathPart.BlockInput) : path.WithoutPart().WithPart(LadderPathPart.BlockOutput);

                var varPathNoPart = varPath.WithoutPart();

      var paramPathWithPart = varPath;

                if (isInput)
                {
                    if (isInOutVar)
                    {
                        // Input with a variable: the operand has nothing to its left and the pin
                        // to its right, while the pin has the operand on its left and the block
                        // (the parent with part None) on its right.
                        _registeredPathNavs.Add(paramPath, new PathNavigationItem(paramPathWithPart, paramPath, null, varPath, defaultNavigationObj.GetPrevious().WithPart(LadderPathPart.BlockInput), defaultNavigationObj.GetNext().WithPart(LadderPathPart.BlockInput)));
                        _registeredPathNavs.Add(varPath, new PathNavigationItem(paramPathWithPart, varPath, paramPath, varPathNoPart.GetParent().WithPart(LadderPathPart.None), varPathNoPart.GetPrevious().WithPart(LadderPathPart.BlockInput), varPathNoPart.GetNext().WithPart(LadderPathPart.BlockInput)));
                    }
                    else
                    {
                        // Without a variable, only the pin is registered, and its left neighbour
                        // is the first child's operand expression.
                        var operandPath = varPathNoPart.Descend(0).WithPart(LadderPathPart.OperandExpression);

                        _registeredPathNavs.Add(varPath, new PathNavigationItem(paramPathWithPart, varPath, operandPath, varPathNoPart.GetParent().WithPart(LadderPathPart.None), varPathNoPart.GetPrevious().WithPart(LadderPathPart.BlockInput), varPathNoPart.GetNext().WithPart(LadderPathPart.BlockInput)));
                    }
                }
                else
                {
                    // Outputs mirror inputs: the operand lies to the right of the pin with nothing
                    // further right, and the pin's left neighbour is the block. The operand entry
                    // is added even when there is no variable.
                    _registeredPathNavs.Add(paramPath, new PathNavigationItem(paramPathWithPart, paramPath, varPath, null, defaultNavigationObj.GetPrevious().WithPart(LadderPathPart.BlockOutput), defaultNavigationObj.GetNext().WithPart(LadderPathPart.BlockOutput)));
                    _registeredPathNavs.Add(varPath, new PathNavigationItem(paramPathWithPart, varPath, varPathNoPart.GetParent().WithPart(LadderPathPart.None), paramPath, varPathNoPart.GetPrevious().WithPart(LadderPathPart.BlockOutput), varPathNoPart.GetNext().WithPart(LadderPathPart.BlockOutput)));
                }
            }
        }
        #endregion
    }
}
