/*
 * Turns a block description (type name, instance, input and output pins, icon) into a
 * SocketElement for the ladder layout. Callers configure a private SetupData through Setup and
 * then call Build. Build assembles the element tree and attaches input and output sockets. It adds
 * a placeholder socket when a side has none and is not closed. It then registers navigation
 * entries for the block's paths. That registration happens only when the builder was constructed
 * with a path and the inherited registry is non-null.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Builder.Setup;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using System;
using System.Collections.Generic;
using BlockOptions = PELTELOR.ELREVIA.LadderObject.Layout.Options.BlockOptions;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class BlockLayoutBuilder : BlockLayoutBuilderBase, ILayoutBuilder<BlockLayoutBuilder, BlockLayoutBuilder.ISetup, SocketElement>
    {
        private readonly LayoutOptions               _options;
        private readonly ILadderPath?                _path;
        private readonly BlockLayoutBuilder.SetupData _setup;

        /// <summary>
        /// True once Build has added a placeholder input socket; a placeholder on the output side
        /// alone does not set it. Nothing resets it to false, so it stays true across later Build
        /// calls on the same instance.
        /// </summary>
        internal bool WasBuildWithDummySocket { get; private set; }

        #region constructors

        /// <summary>
        /// Without a path every element built here gets a null path and RegisterNavigation does
        /// nothing.
        /// </summary>
        public BlockLayoutBuilder(LayoutOptions options)
        {
            _options = options;
            _setup = new(options);
        }

        public BlockLayoutBuilder(LayoutOptions options, ILadderPath path)
        {
            _options = options;
            _path = path;
            _setup = new(_options);
        }

        #endregion

        #region public API

        /// <summary>
        /// Runs the action against the single shared SetupData right away, so repeated Setup calls
        /// add to the same configuration instead of replacing it.
        /// </summary>
        public BlockLayoutBuilder Setup(Action<ISetup> action)
        {
            action(_setup);
            return this;
        }

        public SocketElement Build()
        {
            // Each sub-path is the block path with a part marker attached; all of them are null
            // when the builder was created without a path.
            var pathOuter   = _path?.WithPart(LadderPathPart.None);
            var pathType    = _path?.WithPart(LadderPathPart.BlockType);
            var pathBitmap  = _path?.WithPart(LadderPathPart.BlockBitmap);
            var pathDown    = _path?.WithPart(LadderPathPart.Below);
            // A null or empty type name (WithType stores null as empty) gives a 2 by 1 placeholder
            // element instead of centered text.
            var textType = string.IsNullOrEmpty(_setup.Type) ? (LayoutElementBase)new EmptyTextPlaceholderElement(2, 1, pathType)
                                                             : CreateUnrestrictedText(_setup.Type, AxisAlignment.Center, null, pathType);

            textType.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.TextElementHorizontalAlignment, RenderingAttributes.TextElementHorizontalAlignment.Stretch);
            textType.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.TopLeftName, null);
            textType.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.NavigationHasNotSibling); // block has no next item on x-axis
            // A pre-built instance element given through WithInstance(LayoutElementBase) takes
            // precedence; the instance builder is only run when none was given.
            var lbeInstance = _setup.PreBuiltInstance ?? _setup.Instance.Build();
            // Inputs must be created first because the output call and the pin-name text calls
            // take the earlier input results as their last argument.
            var varIn       = CreateOperands(textType, _setup.Inputs, RenderingAttributes.Glyph.InputConnection, 
                                             LadderPathPart.BlockInput, _options, null);
            var varOut      = CreateOperands(textType, _setup.Outputs, RenderingAttributes.Glyph.OutputConnection, 
                                             LadderPathPart.BlockOutput, _options, varIn);
            var varInTexts  = CreateVarTexts(true, _setup.Inputs, varIn, LadderPathPart.BlockInputPinName, 1, null);
            var varOutTexts = CreateVarTexts(false, _setup.Outputs, varOut, LadderPathPart.BlockOutputPinName, 1, varInTexts);
            var bitmap      = CreateBitmapWithPosition(pathBitmap, _setup, pathDown, _options.BlockOption);
            // The inner box stacks the type header over one row holding input pin names, the
            // bitmap column and output pin names; the attributes added below give it a border and
            // background.
            var inner       = new StackElement(new LayoutElementBase[] { textType, new StretchShelfElement([ varInTexts, bitmap, varOutTexts], new[] { 1 }) }, 
                                                1, 1, 0, 0, null, pathOuter);

            inner.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.ContainerBorderEdges, RenderingAttributes.BorderEdges.All);
            inner.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.ContainerBorderColor, "standarditemforeground");
            inner.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.ContainerBackgroundColor, "standarditembackground");
            inner.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.NavigationHasSibling, null);

            // Orders input operands, the inner box and output operands in one stretch shelf; the
            // outer stack then puts the instance element before that row.
            var stretchShelfRoot = new StretchShelfElement(new LayoutElementBase[] { varIn, inner, varOut }, new[] { 1 });
            var lbeOuter         = new StackElement(new LayoutElementBase[] { lbeInstance, stretchShelfRoot }, 1, 1, 0, 0, null, path: null);
            // CreateSockets also reports through its out flag whether the side is closed; a closed
            // side with no sockets gets no placeholder.
            var inSocket         = CreateSockets(_setup.Inputs.List, lbeOuter, stretchShelfRoot, varIn, 1, out var isClosedInputSocket);

            // Example: a block whose open input side yields no sockets gets a placeholder built
            // against varIn, and WasBuildWithDummySocket becomes true.
            if (inSocket.Length == 0 && !isClosedInputSocket)
            {
                inSocket = CreateDummySocket(lbeOuter, stretchShelfRoot, varIn, 1);
                WasBuildWithDummySocket = true;
            }

            var outSocket = CreateSockets(_setup.Outputs.List, lbeOuter, stretchShelfRoot, varOut, 1, out var isClosedOutputSocket);

            if (outSocket.Length == 0 && !isClosedOutputSocket)
            {
                // The placeholder output socket is placed against the output operands.
                outSocket = CreateDummySocket(lbeOuter, stretchShelfRoot, varOut, 1);
                // This branch only runs when isClosedOutputSocket is false, so the flag keeps
                // whatever the input step set.
                WasBuildWithDummySocket = WasBuildWithDummySocket && !isClosedOutputSocket;
            }

            // The limit is checked after the placeholder step, so a block with two connected
            // outputs throws here.
            if (outSocket.Length > 1)
            {
                throw new InvalidOperationException("At most one output can be connected.");
            }
            var result = new SocketElement(lbeOuter, inSocket, outSocket, null, _path);

            // Registration runs only after both socket steps and the output limit check succeed,
            // so a Build that throws leaves the navigation registry untouched.
            RegisterNavigation();

            return result;
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Builds a 2 by 2 plain element for the block icon. The bitmap attribute is added only
        /// when the options enable ShowIcon. LayoutHelper then wraps the element in an insertion
        /// stack that carries the Below path and the online flag.
        /// </summary>
        private static StackElement CreateBitmapWithPosition(ILadderPath? pathBitmap, 
                                                                SetupData setup,
                                                                ILadderPath? pathDown,
                                                                BlockOptions opt)
        {
            LayoutElementBase bitmap = new PlainElement(2, 2, null, pathBitmap);

            bitmap.RenderingAttributes.AddIf(RenderingAttributes.GraphicalElement.ContainerBitmap, "", opt.ShowIcon);
            bitmap.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.NavigationHasNotSibling);
            return LayoutHelper.BuildInsertionStack(null, bitmap, pathDown, true, setup.IsOnlineLayout);
        }

        /// <summary>
        /// Registers five entries linking the outer box, the type header and the Above, bitmap and
        /// Below positions. After the default and current path, the arguments are the left, right,
        /// up and down neighbours. Every entry defaults to the type header path. Going down, the
        /// chain runs type, Above, bitmap, Below and then back to the outer box. Left and right
        /// from these inner parts lead to the outer box.
        /// </summary>
        private void RegisterNavigation()
        {
            if (_path is not null && _registeredPathNavs is not null)
            {
                var pathOuter   = _path.WithPart(LadderPathPart.None);
                var pathType    = _path.WithPart(LadderPathPart.BlockType);
                var pathBitmap  = _path.WithPart(LadderPathPart.BlockBitmap);
                var pathVarUp   = _path.WithPart(LadderPathPart.Above);
                var pathVarDown = _path.WithPart(LadderPathPart.Below);

                var pathDefault = pathType;
                ILadderPath? pathOuterLeft = null;
                ILadderPath? pathOuterRight = null;
                
                // Left and right from the outer box go to the first input's BlockInput path and
                // the first output's BlockOutput path; with no inputs or no outputs that neighbour
                // stays null.
                if (_setup.Inputs.List.Count > 0)
                {
                    pathOuterLeft = _setup.Inputs.List[0].Path.WithPart(LadderPathPart.BlockInput);
                }

                if (_setup.Outputs.List.Count > 0)
                {
                    pathOuterRight = _setup.Outputs.List[0].Path.WithPart(LadderPathPart.BlockOutput);
                }

                _registeredPathNavs.Add(pathOuter, new PathNavigationItem(pathDefault, pathOuter, pathOuterLeft, pathOuterRight, pathType, null)); 
                // Up from the type header leads to the operand expression of child 0 of the block
                // path.
                _registeredPathNavs.Add(pathType, new PathNavigationItem(pathDefault, pathType, pathOuter, pathOuter, _path.Descend(0).WithPart(LadderPathPart.OperandExpression), pathVarUp));
                _registeredPathNavs.Add(pathVarUp, new PathNavigationItem(pathDefault, pathVarUp, pathOuter, pathOuter, pathType, pathBitmap));
                _registeredPathNavs.Add(pathBitmap, new PathNavigationItem(pathDefault, pathBitmap, pathOuter, pathOuter, pathVarUp, pathVarDown));
                _registeredPathNavs.Add(pathVarDown, new PathNavigationItem(pathDefault, pathVarDown, pathOuter, pathOuter, pathBitmap, pathOuter));
            }
        }
        #endregion

        #region interfaces

        #region "ISetup"

        /// <summary>
        /// Fluent configuration surface handed to Setup actions; every method returns the same
        /// setup object so calls can be chained.
        /// </summary>
        public interface ISetup
        {
            BlockLayoutBuilder.ISetup WithType(string type);

            BlockLayoutBuilder.ISetup WithInstance(Action<OperandLayoutBuilder.ISetup> setup);

            BlockLayoutBuilder.ISetup WithInstance(LayoutElementBase preBuiltElement);

            BlockLayoutBuilder.ISetup WithInputs(Action<IInputsOutputsSetup> setup);

            BlockLayoutBuilder.ISetup WithOutputs(Action<IInputsOutputsSetup> setup);

            BlockLayoutBuilder.ISetup WithOnlineLayoutIf(bool condition);
        }
        #endregion

        #endregion

        #region helper class

        /// <summary>
        /// Holds the configuration that Build reads; the instance builder and both pin collections
        /// are created once here and changed by later With calls.
        /// </summary>
        private sealed class SetupData : BlockLayoutBuilder.ISetup
        {
            public SetupData(LayoutOptions options)
            {
                Instance       = new OperandLayoutBuilder(options);
                // Both collections share one type; the factory passed in creates InputSetupData
                // objects for inputs and OutputSetupData objects for outputs.
                Inputs         = new InputsOutputsSetupData(options, opts => new InputSetupData(opts));
                Outputs        = new InputsOutputsSetupData(options, opts => new OutputSetupData(opts));
            }

            public string                 Type { get; private set; } = string.Empty;
            public OperandLayoutBuilder    Instance { get; }

            public LayoutElementBase?      PreBuiltInstance { get; private set; }

            public InputsOutputsSetupData Inputs { get; }

            public InputsOutputsSetupData Outputs { get; }

            public bool IsOnlineLayout { get; private set; }

            #region BlockLayoutBuilder.ISetup

            public BlockLayoutBuilder.ISetup WithType(string type)
            {
                // Null is stored as empty so that Build's IsNullOrEmpty check chooses the
                // placeholder.
                Type = type ?? string.Empty;
                return this;
            }

            public BlockLayoutBuilder.ISetup WithInstance(Action<OperandLayoutBuilder.ISetup> setup)
            {
                Instance.Setup(setup);
                return this;
            }

            /// <summary>
            /// Once set, Build ignores whatever was configured on the Instance builder.
            /// </summary>
            public BlockLayoutBuilder.ISetup WithInstance(LayoutElementBase preBuiltElement)
            {
                PreBuiltInstance = preBuiltElement;

                return this;
            }

            public BlockLayoutBuilder.ISetup WithInputs(Action<IInputsOutputsSetup> setup)
            {
                setup(Inputs);
                return this;
            }

            public BlockLayoutBuilder.ISetup WithOutputs(Action<IInputsOutputsSetup> setup)
            {
                setup(Outputs);
                return this;
            }

            /// <summary>
            /// The flag can only be switched on; a later call with false leaves an earlier true in
            /// place.
            /// </summary>
            public BlockLayoutBuilder.ISetup WithOnlineLayoutIf(bool condition)
            {
                if (condition)
                {
                    IsOnlineLayout = true;
                }

                return this;
            }

            #endregion
        }

        #endregion
    }
}
