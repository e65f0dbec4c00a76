/*
 * Builds a ConnectionElement from a list of preceding elements and a root block socket. Build runs
 * each queued build function in order and inserts pre-built items at their stored indexes. It
 * marks the last child of each container item for navigation to top. For the input socket it uses
 * either a pre-built SocketElement or the nested BlockLayoutBuilder.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Builder.Setup;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using System;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class BlockTreeLayoutBuilder : ILayoutBuilder<BlockTreeLayoutBuilder, BlockTreeLayoutBuilder.ISetup, ConnectionElement>
    {
        private readonly SetupData _setup;

        public BlockTreeLayoutBuilder(LayoutOptions options)
        {
            _setup = new(options);
        }

        public ConnectionElement Build()
        {
            // Build functions are queued by the inherited list setup and only invoked here, once
            // per Build call.
            var buildItems = _setup.BuildFuncs.Select(buildFunc => buildFunc()).ToList();

            foreach (var preBuilt in _setup.PreBuiltItems)
            {
                // Inserts go into the list after all built items exist, in PreBuiltItems order, so
                // each index counts earlier inserts. For example, built [A, B] and item X at index
                // 1 give [A, X, B]. An index above the current count makes List.Insert throw
                // ArgumentOutOfRangeException.
                buildItems.Insert(preBuilt.Item2, preBuilt.Item1);
            }
            
            foreach (var item in buildItems)
            {
                // fix last element to top
                var element = (item as ContainerElementBase)?.LastOrDefault();
                // Items that are not containers, and empty containers, yield null here and receive
                // no attribute.
                element?.RenderingAttributes.AddIf(RenderingAttributes.GraphicalElement.NavigationToTop, true);
            }

            var preChildren = buildItems.ToArray();
            // A pre-built root that is not a SocketElement is ignored, and the root block builder
            // runs instead.
            var inSocket = (_setup.PreBuiltRootBlock as SocketElement) ?? _setup.RootBlock.Build();

            return new ConnectionElement(preChildren, inSocket);
        }

        public BlockTreeLayoutBuilder Setup(Action<ISetup> action)
        {
            action(_setup);
            return this;
        }

        #region helper class

        private sealed class SetupData : AnyElementListSetupDataBase<ISetup>, ISetup
        {
            public SetupData(LayoutOptions options)
                : base(options)
            {
                RootBlock = new BlockLayoutBuilder(options);
            }

            public BlockLayoutBuilder RootBlock { get; }

            public LayoutElementBase? PreBuiltRootBlock { get; private set; }

            #region ISetup

            public ISetup WithRootBlock(Action<BlockLayoutBuilder.ISetup> setup)
            {
                RootBlock.Setup(setup);

                return this;
            }

            public ISetup WithRootBlock(LayoutElementBase preBuiltElement)
            {
                PreBuiltRootBlock = preBuiltElement;

                return this;
            }

            #endregion
        }

        #endregion

        #region interfaces

        #region "ISetup"

        public interface ISetup : IAnyElementListSetup<ISetup>
        {
            ISetup WithRootBlock(Action<BlockLayoutBuilder.ISetup> setup);

            ISetup WithRootBlock(LayoutElementBase preBuiltElement);
        }
        #endregion

        #endregion
    }
}
