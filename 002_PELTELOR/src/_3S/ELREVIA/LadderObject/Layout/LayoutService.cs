/*
 * Builds and queries layout trees for ladder data models, and keeps one PathNavigation per editor
 * id so that navigation state lasts between calls. A full layout runs CreateFullLayoutVisitor over
 * the data model and then GlobalLayoutVisitor over the resulting tree to measure and place it. A
 * differential layout first reuses the top-level layout elements of networks that a diff reports
 * as untouched, then follows the same two passes. Both layout methods give the creating visitor
 * the editor's NavigationDictionary. The Find methods run visitors over a finished layout to
 * locate elements by coordinates or by ladder path.
 */
using PELTELOR.ELREVIA.LadderObject.Diff;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.LadderVisitors;
using PELTELOR.ELREVIA.LadderObject.Layout.LayoutVisitors;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ElreVia.Core.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Layout
{
    [TypeGuid("{88224682-D321-4E8C-B95A-6E4A33E382C6}")]
    public sealed class LayoutService : ILayoutService
    {
        /// <summary>
        /// The navigation step is handed to the PathNavigation stored for this editor id, which is
        /// created on the first request if there is none yet.
        /// </summary>
        public ILadderPath GetPathOfNextNavigationElement(IIdentificationModel identificationModel, NavigationParams navigationParams,
            out ILadderPath defaultElementPath, out bool otherObject, out bool boundsReached)
        {
            return GetCurrentPathNavigationForObject(navigationParams.EditorId).GetPathOfNextNavigationElement(identificationModel, navigationParams.CurrentPath,
                navigationParams.NavDirection, navigationParams.SwitchToParent, out defaultElementPath, out otherObject, out boundsReached);
        }

        /// <summary>
        /// gets path navigation of the actual editor. each editor has own path and navigation dictionary to the navigated to elements for rendering (navigation cursor).
        /// </summary>
        private PathNavigation GetCurrentPathNavigationForObject(string editorId)
        {
            //if navigation for the object already exist, return it.
            if (pathNaviDict.TryGetValue(editorId, out PathNavigation value))
                return value;
            //otherwise create new navigation for the object and add it to the dictionary
            var pathNav = new PathNavigation();
            // The new entry is stored so that later layout and navigation calls for the same
            // editor share one navigation state; this class adds entries but never removes them.
            pathNaviDict.Add(editorId, pathNav);
            return pathNav;
        }
        /// <summary>
        /// Maps an editor id to its PathNavigation and is filled lazily by
        /// GetCurrentPathNavigationForObject.
        /// </summary>
        internal Dictionary<string, PathNavigation> pathNaviDict = new Dictionary<string, PathNavigation>();

        public ILayoutElementBase GetLayout(LadderDataModel dataModel, IIdentificationModel identificationModel, ITextMeasurementService tms,
            IMods mods, LayoutOptions options, ILocus locus, string editorId, ILocus onlineAppLocus, bool updateNavigation)
        {
            var pathNav = GetCurrentPathNavigationForObject(editorId);

            var visitorSvc = LadderServices.Visitor;
            // Reset runs before the visitor is built, so the visitor receives the
            // NavigationDictionary as it stands after the reset.
            if (updateNavigation)
                pathNav.Reset();
            var visitor = new CreateFullLayoutVisitor(options, identificationModel, visitorSvc, mods, locus, onlineAppLocus)
            {
                _pathNavDict = pathNav.NavigationDictionary
            };
            visitorSvc.AcceptVisitor(visitor, dataModel);
            // Positioning is a separate pass over the finished element tree, using the text
            // measurement service to size text.
            var layoutEngine = new LayoutVisitors.GlobalLayoutVisitor(tms);
            // Perform layout
            visitor.Result.Accept(layoutEngine);
            return visitor.Result;
        }

        public ILayoutElementBase GetLayout(LadderDataModel dataModel, IIdentificationModel identificationModel,
          ITextMeasurementService tms, LayoutOptions options, LadderDataModel existingDataModel, ILayoutElementBase existingLayout, ILocus locus, string editorId)
        {
            var diffItems = LadderServices.Diff.GetDifferences(existingDataModel, dataModel, false);
            // With no differences the old layout object is returned as it is, without running
            // either pass.
            if (!diffItems.Any())
            {
                // No differences
                return existingLayout;
            }

            var existingContainerElem = existingLayout as IContainerElement;

            if (existingContainerElem == null)
            {
                throw new ArgumentException("The existing layout is not suitable for differential layout; a top-level IContainerElement is required.");
            }

            // indexOld walks the children of the existing container and indexNew walks the
            // networks of the new model. Runs of unchanged networks are mapped one to one, while
            // inserted networks advance only indexNew and deleted ones advance only indexOld.
            // Example: old has 4 networks, one diff item has RightIndex=1, Inserted=1, Deleted=0,
            // and new has 5. New 0 maps to old 0, both indexes then skip to new 2 and old 1, and
            // the tail maps new 2..4 to old 1..3.
            var indexOld = 0;
            var indexNew = 0;

            var existingElements = new Dictionary<int, LayoutElementBase>();

            foreach (var diffItem in diffItems)
            {
                for (; indexNew < diffItem.RightIndex; ++indexNew)
                {
                    // This cast throws if a child of the existing container is not a
                    // LayoutElementBase.
                    existingElements[indexNew] = (LayoutElementBase)existingContainerElem.ElementAt(indexOld);
                    ++indexOld;
                }

                indexNew += diffItem.Inserted;
                indexOld += diffItem.Deleted;
            }

            // Maps the unchanged networks that follow the last diff item.
            for (; indexNew < dataModel.Networks.Length; ++indexNew)
            {
                existingElements[indexNew] = (LayoutElementBase)existingContainerElem.ElementAt(indexOld);
                ++indexOld;
            }

            // Unlike the full layout, this method does not reset the navigation here.
            var pathNav = GetCurrentPathNavigationForObject(editorId);
            var visitorSvc = LadderServices.Visitor;
            var visitor = new CreateDifferentialLayoutVisitor(options, identificationModel, existingElements, visitorSvc, locus)
            {
                _pathNavDict = pathNav.NavigationDictionary
            };
            visitorSvc.AcceptVisitor(visitor, dataModel);
            var layoutEngine = new GlobalLayoutVisitor(tms);
            // Perform layout
            visitor.Result.Accept(layoutEngine);
            return visitor.Result;
        }

        private FindVisitor BasicFindVisitor(ILayoutElementBase layout, float x, float y)
        {
            // A null layout is rejected here, before any visitor runs.
            ExceptionUtil.VerifyNotNull(layout, nameof(layout));

            var visitor = new FindVisitor(x, y);
            layout.Accept(visitor);
            return visitor;
        }

        public IEnumerable<ILayoutElementBase> Find(ILayoutElementBase layout, float x, float y)
        {
            var visitor = BasicFindVisitor(layout, x, y);
            return visitor.GetResult();
        }

        public IEnumerable<ILayoutElementBase> Find(ILayoutElementBase layout, ILadderPath[] itemsToFind, bool skipPositions, out IDictionary<ILayoutElementBase, FloatPair> absPositions)
        {
            var visitor = BasicFindLayoutElementyByPathVisitor(layout, itemsToFind, skipPositions);
            // The positions are read straight from the visitor, which was told to skip them when
            // skipPositions is set.
            absPositions = visitor.AbsolutePositions;
            return visitor.GetResult();
        }

        public IEnumerable<ILayoutElementBase> FindAbsolute(ILayoutElementBase layout, float x, float y, out float absX, out float absY)
        {
            var visitor = BasicFindVisitor(layout, x, y);
            var result = visitor.GetResult();
            // Absolute coordinates are worked out only for the first hit, and FirstOrDefault
            // passes null when nothing was hit.
            visitor.GetAbsoluteKoordsFromResult(result.FirstOrDefault(), out absX, out absY);
            return result;
        }

        private FindLayoutElementsByPathsVisitor BasicFindLayoutElementyByPathVisitor(ILayoutElementBase layout, ILadderPath[] itemsToFind, bool skipPositions)
        {
            if (layout == null)
            {
                throw new ArgumentNullException(nameof(layout));
            }

            var visitor = new FindLayoutElementsByPathsVisitor(itemsToFind)
            {
                SkipPositions = skipPositions
            };
            layout.Accept(visitor);
            return visitor;
        }
    }
}
