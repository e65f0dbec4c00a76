/*
 * Builds the layout tree for a structured-text block: input connectors and pin names on the left,
 * a bordered frame holding the code text, then output pin names and connectors on the right, all
 * wrapped in a SocketElement. Callers fill the shared SetupData through Setup and then call Build.
 * Build reads that setup to create the operand and text stacks, the code insertion stack and the
 * sockets. It then registers navigation items between the block's part paths. Without an
 * ILadderPath every derived path is null and no navigation is registered.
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
    public sealed class BlockLayoutBuilderStructuredText : BlockLayoutBuilderBase, ILayoutBuilder<BlockLayoutBuilderStructuredText, BlockLayoutBuilderStructuredText.ISetup, SocketElement>
    {
        /// <summary>
        /// Fluent configuration surface; each method returns the same setup object, so calls can be
        /// chained inside the Setup action.
        /// </summary>
        public interface ISetup
        {
            ISetup WithCode(string code);
            ISetup WithInputs(Action<IInputsOutputsSetup> setup);
            ISetup WithOutputs(Action<IInputsOutputsSetup> setup);
            ISetup WithOnlineLayoutIf(bool condition);
        }
        /// <summary>
        ///   This property allows the ladder parser to know if a element is missing his graphic model
        /// </summary>
        internal bool WasBuildWithDummySocket { get; private set; } = false;

        private readonly LayoutOptions _options;
        /// <summary>
        /// Null when the one-argument constructor is used; Build then hands null paths to every
        /// element, and RegisterNavigation does nothing.
        /// </summary>
        private readonly ILadderPath _path;
        /// <summary>
        /// Created once per builder, so repeated Setup calls keep adding to the same inputs and
        /// outputs instead of replacing them.
        /// </summary>
        private readonly SetupData _setup;

        public BlockLayoutBuilderStructuredText(LayoutOptions options)
        {
            _options = options;
            _setup = new SetupData(options);
        }

        public BlockLayoutBuilderStructuredText(LayoutOptions options, ILadderPath path)
        {
            _options = options;
            _path = path;
            _setup = new SetupData(_options);
        }

        /// <summary>
        /// Runs the action at once against the builder's setup data, so it must be called before
        /// Build for the configuration to take effect; returning this allows Setup(...).Build().
        /// </summary>
        public BlockLayoutBuilderStructuredText Setup(Action<ISetup> action)
        {
            action(_setup);
            return this;
        }

        public SocketElement Build()
        {
            // Each part path is the block path with a different part tag; the null-conditional
            // keeps them all null when the builder has no path.
            ILadderPath path_CenterShelf = _path?.WithPart(LadderPathPart.None);
            ILadderPath path_Code = _path?.WithPart(LadderPathPart.BlockSTCode);
            // The code stack uses the path parts Above and Below for its up and down slots, and
            // RegisterNavigation uses the same parts, so both places must change together.
            ILadderPath path_Up = _path?.WithPart(LadderPathPart.Above);
            ILadderPath path_Down = _path?.WithPart(LadderPathPart.Below);

           StackElement leftConnectorsStack =
                CreateOperands(null, _setup.Inputs, RenderingAttributes.Glyph.InputConnection, LadderPathPart.BlockInput, _options);

            // Receives the left connector stack as its last argument, so the inputs must be laid
            // out before the outputs.
            StackElement rightConnectorsStack =
                CreateOperands(null, _setup.Outputs, RenderingAttributes.Glyph.OutputConnection, LadderPathPart.BlockOutput, _options, leftConnectorsStack);

            StackElement leftTextsStack =
                CreateVarTexts(true, _setup.Inputs, leftConnectorsStack,
                    LadderPathPart.BlockInputPinName);
            // Gets the left pin-name stack as otherVarTexts, so the right pin names are built
            // after the left ones.
            StackElement rightTextsStack =
                CreateVarTexts(false, _setup.Outputs, rightConnectorsStack,
                    LadderPathPart.BlockOutputPinName, otherVarTexts: leftTextsStack);

            StackElement codeContent = CreateCodeWithPosition(path_Code, path_Up, path_Down);


            // The frame places pin names and code side by side in one stretch shelf; all four
            // border edges and the standard item colours mark it as the block body, and the Code
            // attribute is added with a null value.
            var frame = new StackElement(new[] { new StretchShelfElement(new LayoutElementBase[] { leftTextsStack, codeContent, rightTextsStack }) }, path: path_CenterShelf);
            frame.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.ContainerBorderEdges, RenderingAttributes.BorderEdges.Left | RenderingAttributes.BorderEdges.Right | RenderingAttributes.BorderEdges.Bottom | RenderingAttributes.BorderEdges.Top);
            frame.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.ContainerBorderColor, "standarditemforeground");
            frame.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.ContainerBackgroundColor, "standarditembackground");
            frame.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Code, null);

            // Connectors sit outside the frame, so the frame's border runs between the input and
            // the output connectors.
            StretchShelfElement logicContent = new StretchShelfElement(new LayoutElementBase[]
                                                         {
                                                             leftConnectorsStack,
                                                             frame,
                                                             rightConnectorsStack
                                                         });
            StackElement stackElement = new StackElement(new LayoutElementBase[]
                                                         {
                                                             logicContent
                                                         }, 0, 0, 0f, 1f);

            // When no input socket results and the out flag is false, a dummy socket replaces the
            // empty array and the block is flagged as built with a dummy socket.
            var leftConnectorSockets = CreateSockets(_setup.Inputs.List, stackElement, logicContent, leftConnectorsStack, 0, out var dummyLeftConnector);
            if (leftConnectorSockets.Length == 0 && !dummyLeftConnector)
            {
                leftConnectorSockets = CreateDummySocket(stackElement, logicContent, leftConnectorsStack, 0);
                WasBuildWithDummySocket = true;
            }

            // Same fallback for outputs, but inside that branch dummyRightConnector is false, so
            // the assignment keeps whatever the input side set. With no inputs and no outputs the
            // flag is true; with inputs but no outputs a dummy right socket is added and the flag
            // stays false.
            var rightConnectorSockets = CreateSockets(_setup.Outputs.List, stackElement, logicContent, rightConnectorsStack, 0, out var dummyRightConnector);
            if (rightConnectorSockets.Length == 0 && !dummyRightConnector)
            {
                rightConnectorSockets = CreateDummySocket(stackElement, logicContent, rightConnectorsStack, 0);
                WasBuildWithDummySocket = WasBuildWithDummySocket && !dummyRightConnector;
            }

            // The check runs after the dummy fallback, so a block with no outputs passes with its
            // dummy socket, while two connected outputs throw.
            if (rightConnectorSockets.Length > 1)
            {
                throw new InvalidOperationException("At most one output can be connected.");
            }

            SocketElement socketElement = new SocketElement(stackElement, leftConnectorSockets, rightConnectorSockets, null, _path);
            RegisterNavigation();
            return socketElement;
        }

        /// <summary>
        /// Wraps the code text in an insertion stack whose up and down slots carry the given paths.
        /// </summary>
        internal StackElement CreateCodeWithPosition(ILadderPath pathCode, ILadderPath pathUp, ILadderPath pathDown)
        {
            LayoutElementBase textElement;   
            // WithCode turns null into an empty string, so this branch covers both null and empty
            // code; the 2 by 1 placeholder still gives the code path an area to show.
            if (string.IsNullOrEmpty(_setup.Code))
            {
                textElement = new EmptyTextPlaceholderElement(2f, 1f, pathCode);
            }
            else
            {
                textElement = CreateCodeText(_setup.Code, AxisAlignment.Center, null, pathCode);
            }

            textElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.TextElementHorizontalAlignment, RenderingAttributes.TextElementHorizontalAlignment.Center);
            textElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.DebugForceOnline);

            // The up arrow is always hidden; the down arrow is hidden
            // only in the online layout.
            return LayoutHelper.BuildInsertionStack(pathUp, textElement, pathDown, true, _setup.IsOnlineLayout);
        }


        /// <summary>
        /// Limits the text to the number of lines it holds: newline count plus one gives 3 for
        /// "a\nb\nc" and 1 for text without a newline. The height sync element may be null, as it
        /// is when CreateCodeWithPosition calls this.
        /// </summary>
        internal StaticTextElement CreateCodeText(string content, AxisAlignment axisAlignment, LayoutElementBase heightSyncElement, ILadderPath path)
        {
            int linesCount = content.Count(c => c == '\n') + 1;
            return new StaticTextElement(content, maxAvgCharsPerLine: null, maxLineCount: linesCount, canBreakLineAtPosition: null, axisAlignment: axisAlignment, sizeSyncInfo: SizeSyncInfo.ForHeight(heightSyncElement), path: path);
        }

        /// <summary>
        /// Adds one navigation item per part path. The center shelf and network items lead to the
        /// first input and first output connector paths and up to Above. Above, BlockSTCode and
        /// Below form a vertical chain through the fifth and sixth arguments, and Below leads back
        /// to the center shelf. Nothing is added without a path or a navigation map.
        /// </summary>
        private void RegisterNavigation()
        {
            if (_path != null && _registeredPathNavs != null)
            {
                var path_CenterShelf = _path.WithPart(LadderPathPart.None);
                var path_Network = _path.WithPart(LadderPathPart.Network);

                var path_Up = _path.WithPart(LadderPathPart.Above);
                var path_StructuredTextCode = _path.WithPart(LadderPathPart.BlockSTCode);
                var path_PositionStack = _path.WithPart(LadderPathPart.Below);
                var path_Input = path_CenterShelf;
                ILadderPath path_InputConnector = null;
                ILadderPath path_OutputConnector = null;
                // Connector paths stay null when there are no inputs or outputs, and the center
                // shelf and network items then carry null in those slots.
                if (_setup.Inputs.List.Count > 0)
                {
                    path_InputConnector = _setup.Inputs.List[0].Path.WithPart(LadderPathPart.BlockInput);
                }
                if (_setup.Outputs.List.Count > 0)
                {
                    path_OutputConnector = _setup.Outputs.List[0].Path.WithPart(LadderPathPart.BlockOutput);
                }
                _registeredPathNavs.Add(path_CenterShelf, new PathNavigationItem(path_Input, path_CenterShelf, path_InputConnector, path_OutputConnector, path_Up, null));
                _registeredPathNavs.Add(path_Network, new PathNavigationItem(path_Input, path_Network, path_InputConnector, path_OutputConnector, path_Up, null));

                _registeredPathNavs.Add(path_Up, new PathNavigationItem(path_Input, path_Up, path_CenterShelf, path_CenterShelf, null, path_StructuredTextCode));
                _registeredPathNavs.Add(path_StructuredTextCode, new PathNavigationItem(path_Input, path_StructuredTextCode, path_CenterShelf, path_CenterShelf, path_Up, path_PositionStack));
                _registeredPathNavs.Add(path_PositionStack, new PathNavigationItem(path_Input, path_PositionStack, path_CenterShelf, path_CenterShelf, path_StructuredTextCode, path_CenterShelf));
            }
        }

        /// <summary>
        /// Holds the configuration for one builder; Code starts empty and never becomes null.
        /// </summary>
        private sealed class SetupData : ISetup
        {
            public string Code { get; private set; } = string.Empty;

            public SetupData(LayoutOptions options)
            {
                // Each side gets its own list, with a factory that creates input or output entries
                // from the layout options.
                Inputs = new InputsOutputsSetupData(options, lo => new InputSetupData(lo));
                Outputs = new InputsOutputsSetupData(options, lo => new OutputSetupData(lo));
            }

            public InputsOutputsSetupData Inputs { get; }
            public InputsOutputsSetupData Outputs { get; }
            public bool IsOnlineLayout { get; private set; } = false;

            public ISetup WithCode(string code)
            {
                Code = code ?? string.Empty;
                return this;
            }

            public ISetup WithInputs(Action<IInputsOutputsSetup> setup)
            {
                setup(Inputs);
                return this;
            }

            public ISetup WithOutputs(Action<IInputsOutputsSetup> setup)
            {
                setup(Outputs);
                return this;
            }

            /// <summary>
            /// Only switches the online layout on; a later call with false leaves an earlier true
            /// in place.
            /// </summary>
            public ISetup WithOnlineLayoutIf(bool condition)
            {
                if (condition)
                    IsOnlineLayout = true;

                return this;
            }
        }
    }
}
