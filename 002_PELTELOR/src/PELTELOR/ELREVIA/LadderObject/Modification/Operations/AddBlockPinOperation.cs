/*
 * Builds deferred modifications that add or remove a pin on each block in the editor selection.
 * Each factory first makes sure every selected path resolves to an object and that the selection
 * is not empty. It then runs the visitor once per path in dry-run mode, and only if every run
 * succeeds does it return a promise closure. When invoked, the closure applies the real visitor
 * path by path, rebuilding the identification model after each step. CommonHelper.UpdatePaths
 * re-resolves the paths not yet handled, because each step produces a new data model. The closure
 * then normalizes the model, identifies it again and returns a result with no selection paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification.Visitors;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Operations
{
    /// <summary>
    /// Shared by the modification operations that change several selected elements one after
    /// another on successive data models.
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// Rewrites paths[start..] in place so they point into the model described by
        /// newIdentificationModel. Each path is matched through the object it denotes in the old
        /// model, not through its text. Entries before start are left untouched. A path whose
        /// object cannot be found in the old model, or has no path in the new model, keeps its old
        /// value.
        /// </summary>
        public static void UpdatePaths(List<ILadderPath> paths, IIdentificationModel oldIdentificationModel, IIdentificationModel newIdentificationModel, int start = 0)
        {
            for (var i = start; i < paths.Count; i++)
            {
                var path = paths[i];
                // The part is split off because objects are looked up by the path without it, and
                // it is put back on the new path afterwards.
                var part = path.Part;
                var obj = oldIdentificationModel.GetObject(path.WithoutPart());
                if (obj != null)
                {
                    var newPath = newIdentificationModel.GetPath(obj);
                    if (newPath != null)
                    {
                        paths[i] = newPath.WithPart(part);
                    }
                } // if the above is not true, we cannot repair anyway
            }
        }


    }

    /// <summary>
    /// Adds a pin named newPinName with defaultValue to each selected block, through
    /// AddBlockPinVisitor.
    /// </summary>
    static class AddBlockPinOperation
    {
        public static ModificationPromise AddBlockPin(string newPinName, string defaultValue, EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(editorState, "editorState");

            var dataModel = editorState.DataModel;
            var identificationModel = editorState.IdentificationModel;
            // A copy of the selection, so the closure can rewrite entries without touching
            // editorState.Selection.
            var paths = new List<ILadderPath>(editorState.Selection);
            foreach (var path in paths)
            {
                // A single unresolved path makes the whole operation unavailable.
                if (identificationModel.GetObject(path.WithoutPart()) == null)
                    return null;
            }

            if (paths.Count == 0)
            {
                return null;
            }

            // crazy hack: traverse dry run
            foreach (var targetPath in editorState.Selection)
            {
                // The last argument true makes this a dry run against the unchanged model. Any
                // failure means no promise is returned at all.
                var visitor = new AddBlockPinVisitor(identificationModel, targetPath, newPinName, defaultValue, LadderServices.Visitor, true);

                LadderServices.Visitor.AcceptVisitor(visitor, dataModel);

                if (!visitor.Success)
                    return null;
            }

            // The closure captures dataModel, identificationModel and paths, and reassigns them as
            // it goes.
            return () =>
            {
                for (var i = 0; i < paths.Count; i++)
                {
                    var visitor = new AddBlockPinVisitor(identificationModel, paths[i], newPinName, defaultValue, LadderServices.Visitor, false);

                    LadderServices.Visitor.AcceptVisitor(visitor, dataModel);

                    // A failure at this stage makes the closure return null instead of a
                    // ModificationResult.
                    if (!visitor.Success)
                        return null;

                    // The visitor's result is the changed model, and the next path is applied to
                    // it.
                    dataModel = visitor.Result;
                    Debug.Assert(dataModel != null);

                    var newIdentificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel, null);

                    // Only later paths need re-mapping. For example, with three paths, after
                    // paths[0] is changed, paths[1] and paths[2] are re-resolved against the new
                    // model before they are used.
                    CommonHelper.UpdatePaths(paths, identificationModel, newIdentificationModel, i + 1);

                    // The next iteration's visitor and UpdatePaths call must use the model that
                    // matches the current dataModel.
                    identificationModel = newIdentificationModel;
                }

                int[] widthIncreaseInSubnetwork;
                Dictionary<ILadderPath, ILadderPath> networkPaths;
                // Normalization runs once, after all pins are changed, over the updated paths.
                dataModel = LadderServices.Normalization.Normalize(dataModel, paths, out widthIncreaseInSubnetwork, out networkPaths);
                identificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel, null);

                // The result carries an empty path array, so no elements are returned as the new
                // selection.
                var result = new ILadderPath[0];
                return new ModificationResult(dataModel, identificationModel, result);
            };
        }
    }

    /// <summary>
    /// Same flow as AddBlockPinOperation, using RemoveBlockPinVisitor, which needs no pin name or
    /// default value.
    /// </summary>
    static class RemoveBlockPinOperation
    {
        public static ModificationPromise RemoveBlockPin(EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(editorState, "editorState");

            var dataModel = editorState.DataModel;
            var identificationModel = editorState.IdentificationModel;
            var paths = new List<ILadderPath>(editorState.Selection);
            foreach (var path in paths)
            {
                if (identificationModel.GetObject(path.WithoutPart()) == null)
                    return null;
            }

            if (paths.Count == 0)
            {
                return null;
            }

            // crazy hack: traverse dry run
            foreach (var path in paths)
            {
                // Dry run for each path. A single failure means no promise is returned.
                var visitor = new RemoveBlockPinVisitor(identificationModel, path, LadderServices.Visitor, true);

                LadderServices.Visitor.AcceptVisitor(visitor, dataModel);

                if (!visitor.Success)
                    return null;
            }

            return () =>
                   {
                       for (var i = 0; i < paths.Count; i++)
                       {
                           var visitor = new RemoveBlockPinVisitor(identificationModel, paths[i], LadderServices.Visitor, false);

                           LadderServices.Visitor.AcceptVisitor(visitor, dataModel);

                           if (!visitor.Success)
                               return null;

                           dataModel = visitor.Result;
                           Debug.Assert(dataModel != null);

                           var newIdentificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel, null);

                           // Re-resolves the remaining selected paths after each removal, as in
                           // AddBlockPin.
                           CommonHelper.UpdatePaths(paths, identificationModel, newIdentificationModel, i + 1);

                           identificationModel = newIdentificationModel;
                       }

                       int[] widthIncreaseInSubnetwork;
                       Dictionary<ILadderPath, ILadderPath> networkPaths;
                       dataModel = LadderServices.Normalization.Normalize(dataModel, paths, out widthIncreaseInSubnetwork, out networkPaths);
                       identificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel, null);

                       var result = new ILadderPath[0];
                       return new ModificationResult(dataModel, identificationModel, result);
                   };
        }
    }
}
