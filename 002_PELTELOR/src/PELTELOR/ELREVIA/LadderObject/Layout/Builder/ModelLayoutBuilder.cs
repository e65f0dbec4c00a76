/*
 * Builds the layout of a whole model as a vertical stack. The content elements come from the
 * setup's build functions, with pre-built items inserted at given indexes, and a placeholder is
 * used if nothing results. A stretch shelf holding a spacing constraint and a phantom box is
 * always appended last. When a path and _registeredPathNavs are set, a navigation entry for the
 * phantom box is recorded whose up target is the path of the last content element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;
using PELTELOR.ELREVIA.LadderObject.Layout.Builder.Setup;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class ModelLayoutBuilder : ILayoutBuilder<ModelLayoutBuilder, ModelLayoutBuilder.ISetup, LayoutElementBase>
    {
        private readonly SetupData _setup;

        private readonly ILadderPath _path;

        internal Dictionary<ILadderPath, PathNavigationItem> _registeredPathNavs;

        public ModelLayoutBuilder(LayoutOptions options)
        {
            _setup = new SetupData(options);
        }

        public ModelLayoutBuilder(LayoutOptions options, ILadderPath path)
        {
            _setup = new SetupData(options);
            _path = path;
        }

        public LayoutElementBase Build()
        {
            // The build functions run once per Build, in list order, and produce the base sequence
            // of elements.
            var elements = _setup.BuildFuncs
                .Select(buildFunc => buildFunc())
                .ToList();

            // Inserts happen one after another, so each index refers to the list as already
            // modified. For example, with functions giving [A,B] and items (X,0),(Y,2), the result
            // is [X,A,B] and then [X,A,Y,B]. List.Insert throws if an index exceeds the current
            // count.
            foreach (var preBuiltItem in _setup.PreBuiltItems)
            {
                elements.Insert(preBuiltItem.Item2, preBuiltItem.Item1);
            }

            if (!elements.Any())
            {
                // Guarantees at least one element before the last element is read below; the
                // placeholder is created without a path argument.
                elements.Add(new PlainElement(2, 2));
            }

            var phantomElementPath = _path?.WithPart(LadderPathPart.Model);
            var overflowElement = new FixedPlainElement(1.5f, 1.0f, path: phantomElementPath);
            
            overflowElement.RenderingAttributes.Add(GraphicalElement.Glyph, Glyph.PhantomBox);

            var stretchShelf = new StretchShelfElement(new LayoutElementBase[]
            {
                LayoutHelper.NetworkSpacingConstraint(),
                overflowElement
            });

            stretchShelf.Hint = "after model";

            // Called before the stretch shelf is appended, so up from the phantom box goes to the
            // last content element rather than to the shelf.
            RegisterNavigation(elements.QuickLast().Path);

            elements.Add(stretchShelf);

            return new StackElement(elements.ToArray()) { Hint = "model" };
        }

        #region Mounting Dict
        private void RegisterNavigation(ILadderPath lastElementPath)
        {
            if (_path == null || _registeredPathNavs == null)
                return;

            var programPhantomPath = _path.WithPart(LadderPathPart.Model);
            ILadderPath layoutPath = _path.WithPart(LadderPathPart.Model);
            var modelNav = new PathNavigationItem(
                layoutPath,
                current: programPhantomPath,
                nextLeft: null,
                nextRight: null,
                nextUp: lastElementPath,
                nextDown: null);

            // The indexer replaces any existing entry instead of throwing, unlike the Add calls in
            // the element builders.
            _registeredPathNavs[programPhantomPath] = modelNav;
        }
        #endregion

        public ModelLayoutBuilder Setup(Action<ISetup> action)
        {
            action(_setup);
            return this;
        }

        #region SetupData
        /// <summary>
        /// All list-building state and behavior come from the generic base class; this class only
        /// passes the options through.
        /// </summary>
        private sealed class SetupData : AnyElementListSetupDataBase<ISetup>, ISetup
        {
            public SetupData(LayoutOptions options)
                : base(options)
            {
            }
        }
        #endregion

        #region ISetup
        public interface ISetup : IAnyElementListSetup<ISetup>
        {
        }
        #endregion
    }
}
