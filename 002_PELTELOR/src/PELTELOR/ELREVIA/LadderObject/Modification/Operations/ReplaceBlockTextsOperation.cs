/*
 * Builds a deferred modification that replaces the texts of selected blocks. These are the block
 * type, instance, instance comment and input and output pin names. Selection[i] is paired with
 * blockTexts[i] by index. A dry-run pass with ReplaceBlockTextsVisitor over every pair must
 * succeed before a promise is returned. The promise then applies the changes in order, re-mapping
 * the remaining paths after each step, and normalizes once at the end. Unlike the pin operations,
 * the selection is not checked for unresolved paths or for being empty; rejection comes only from
 * the visitor's Success flag.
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
    static class ReplaceBlockTextsOperation
    {
        public static ModificationPromise ReplaceTexts(BlockTexts[] blockTexts, EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(editorState, "editorState");
            ExceptionUtil.VerifyNotNull(blockTexts, "blockTexts");
            // The two arrays are paired by index, so differing lengths throw instead of returning
            // null.
            if (editorState.Selection.Length != blockTexts.Length)
            {
                throw new ArgumentException("Arrays must be of same size");
            }

            var dataModel = editorState.DataModel;
            var identificationModel = editorState.IdentificationModel;
            var paths =  new List<ILadderPath>(editorState.Selection);

            // crazy hack: traverse dry run
            for (var i = 0; i < paths.Count; i++)
            {
                // The dryRun argument is true here. Each visitor gets the texts at the same index
                // as its path.
                var visitor = new ReplaceBlockTextsVisitor(
                    identificationModel,
                    paths[i],
                    LadderServices.Visitor,
                    true,
                    blockTexts[i].BlockType,
                    blockTexts[i].Instance,
                    blockTexts[i].InstanceComment,
                    blockTexts[i].InputPinNames,
                    blockTexts[i].OutputPinNames);

                LadderServices.Visitor.AcceptVisitor(visitor, dataModel);

                if (!visitor.Success)
                    return null;
            }

            return () =>
                   {
                       for (var i = 0; i < paths.Count; i++)
                       {
                           var visitor = new ReplaceBlockTextsVisitor(
                               identificationModel,
                               paths[i],
                               LadderServices.Visitor,
                               false,
                               blockTexts[i].BlockType,
                               blockTexts[i].Instance,
                               blockTexts[i].InstanceComment,
                               blockTexts[i].InputPinNames,
                               blockTexts[i].OutputPinNames);

                           LadderServices.Visitor.AcceptVisitor(visitor, dataModel);
                           // In the real pass, success is only asserted, not turned into a null
                           // result.
                           Debug.Assert(visitor.Success);

                           dataModel = visitor.Result;
                           Debug.Assert(dataModel != null);

                           var newIdentificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel, null);

                           // Re-maps the paths after index i so later replacements find their
                           // blocks in the new model.
                           CommonHelper.UpdatePaths(paths, identificationModel, newIdentificationModel, i + 1);

                           identificationModel = newIdentificationModel;
                       }

                       int[] widthIncreaseInSubnetwork;
                       Dictionary<ILadderPath, ILadderPath> networkPaths;
                       // Normalization runs once over all updated paths.
                       dataModel = LadderServices.Normalization.Normalize(dataModel, paths, out widthIncreaseInSubnetwork, out networkPaths);
                       identificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel, null);
                       var result = new ILadderPath[0];
                       return new ModificationResult(dataModel, identificationModel, result);
                   };
        }
    }
}
