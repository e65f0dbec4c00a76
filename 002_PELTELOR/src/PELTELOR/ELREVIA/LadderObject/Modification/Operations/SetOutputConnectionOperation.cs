/*
 * Builds a deferred modification that sets the output connection of exactly one selected element
 * through SetOutputConnectionVisitor. The path is checked to resolve, and a dry run must succeed
 * before a promise is returned. The promise applies the change, normalizes around the single
 * target path, and returns that path as the new selection. With only one element, no re-mapping of
 * paths between steps is needed.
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
    static class SetOutputConnectionOperation
    {
        public static ModificationPromise SetOutputConnection(EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(editorState, "editorState");

            var dataModel = editorState.DataModel;
            var identificationModel = editorState.IdentificationModel;
            ILadderPath targetPath = null;
            var paths = new List<ILadderPath>(editorState.Selection);

            foreach (var path in paths)
            {
                if (identificationModel.GetObject(path.WithoutPart()) == null)
                    return null;
            }

            // this operation only works for a single element - because for multiple it makes no sense
            if (paths.Count != 1)
            {
                // Empty or multiple selections return null before any visitor runs.
                return null;
            }

            // crazy hack: traverse dry run
            targetPath = paths[0];
            // Dry run. Its failure means no promise is returned.
            var blockVisitor = new SetOutputConnectionVisitor(identificationModel, targetPath, LadderServices.Visitor, true);

            LadderServices.Visitor.AcceptVisitor(blockVisitor, dataModel);

            if (!blockVisitor.Success)
                return null;

            return () =>
            {
                var visitor = new SetOutputConnectionVisitor(identificationModel, targetPath, LadderServices.Visitor, false);

                LadderServices.Visitor.AcceptVisitor(visitor, dataModel);

                if (!visitor.Success)
                    return null;

                dataModel = visitor.Result;
                Debug.Assert(dataModel != null);

                var newIdentificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel, null);

                identificationModel = newIdentificationModel;

                int[] widthIncreaseInSubnetwork;
                Dictionary<ILadderPath, ILadderPath> networkPaths;
                // This Normalize overload takes the single target path rather than a list.
                dataModel = LadderServices.Normalization.Normalize(dataModel, targetPath, out widthIncreaseInSubnetwork, out networkPaths);
                identificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel, null);

                // The returned selection is targetPath as it was computed before the change and
                // normalization.
                var result = new[] {targetPath};
                return new ModificationResult(dataModel, identificationModel, result);
            };
        }
    }
}
