/*
 * Builds deferred text changes for selected ladder paths. Each entry point first runs a
 * ChangeTextVisitor against the current data model with its seventh argument true, and returns
 * null as soon as a visitor reports no Success. Otherwise it returns a ModificationPromise whose
 * callback reruns the visitor with that argument false and takes its Result as the new model. The
 * single-path form normalizes only for a closing-part path. The multi-path form applies the
 * changes one by one, rebuilding identification after each step, and then normalizes once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification.Visitors;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Operations
{
    internal static class ChangeTextOperation
    {
        /// <summary>
        /// An offset and a length of -1 make replacePart false, so the visitor receives the
        /// whole-text form of the change.
        /// </summary>
        public static ModificationPromise ChangeText(string newText, EditorState editorState)
        {
            return ChangeText(-1, -1, newText, editorState);
        }

        public static ModificationPromise ChangeText(int offset, int length, string newText, EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(newText, "newText");
            ExceptionUtil.VerifyNotNull(editorState, "editorState");

            // Exactly one selected path is accepted; an empty or multiple selection yields null
            // rather than an exception, and several paths go through ChangeTexts instead.
            if (editorState.Selection.Length != 1)
                return null;

            // Partial replacement needs both a non-negative offset and a positive length. For
            // example, offset 3 with length 0 gives replacePart false, so it is treated as a
            // whole-text change rather than an insertion.
            bool replacePart = offset > -1 && length > 0;

            LadderDataModel dataModel = editorState.DataModel;
            IIdentificationModel identificationModel = editorState.IdentificationModel;

            var visitor = new ChangeTextVisitor(identificationModel, editorState.Selection.QuickFirst(), newText, LadderServices.Visitor, editorState.Locus, true, replacePart, offset, length);
            LadderServices.Visitor.AcceptVisitor(visitor, dataModel);

            if (!visitor.Success)
                return null;

            // The callback reads editorState.Selection and Locus when it is invoked, not when the
            // promise is created.
            return new ModificationPromise(() =>
            {
                ILadderPath path = editorState.Selection.QuickFirst();

                var applyVisitor = new ChangeTextVisitor(identificationModel, path, newText, LadderServices.Visitor, editorState.Locus, false, replacePart, offset, length);
                LadderServices.Visitor.AcceptVisitor(applyVisitor, dataModel);
                Debug.Assert(applyVisitor.Success);

                LadderDataModel newDataModel = applyVisitor.Result;
                Debug.Assert(newDataModel != null);
                // Only a path pointing at a closing part triggers normalization, and the
                // remaining-network and mapped-path outputs are discarded.
                if (path.Part == LadderPathPart.Closing)
                {
                    int[] remainingNetworks;
                    Dictionary<ILadderPath, ILadderPath> mappedPaths;
                    newDataModel = LadderServices.Normalization.Normalize(newDataModel, path, out remainingNetworks, out mappedPaths);
                }
                IIdentificationModel newIdentificationModel = LadderServices.Identification.CreateIdentificationModel(newDataModel);
                // The reported path is the selected path with its part stripped by WithoutPart,
                // read again from the selection.
                ILadderPath[] affectedPaths = { editorState.Selection.QuickFirst().WithoutPart() };
                return new ModificationResult(newDataModel, newIdentificationModel, affectedPaths);
            });
        }

        /// <summary>
        /// One array of -1 values serves as both offsets and lengths because it is only read, so
        /// every path gets a whole-text change.
        /// </summary>
        internal static ModificationPromise ChangeTexts(string[] newTexts, EditorState editorState)
        {
            int selectionLenth = editorState.Selection.Length;
            int[] offsets = Enumerable.Repeat(-1, selectionLenth).ToArray();
            return ChangeTexts(newTexts, offsets, offsets, editorState);
        }

        internal static ModificationPromise ChangeTexts(string[] newTexts, int[] offsets, int[] lengths, EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(newTexts, "newTexts");
            ExceptionUtil.VerifyNotNull(editorState, "editorState");

            // This is a copy of the selection, so whatever UpdatePaths does to it later leaves
            // editorState.Selection untouched.
            var affectedPaths = new List<ILadderPath>(editorState.Selection);
            int pathsCount = affectedPaths.Count;
            // Every array must match the selection count; for example, three selected paths with
            // two texts returns null.
            if (offsets.Length != pathsCount || lengths.Length != pathsCount || newTexts.Length != pathsCount)
                return null;

            LadderDataModel dataModel = editorState.DataModel;
            IIdentificationModel identificationModel = editorState.IdentificationModel;

            // Every path is checked against the same unchanged model, and one failure rejects the
            // whole batch before any change is applied.
            for (int i = 0; i < affectedPaths.Count; i++)
            {
                bool replacePart = offsets[i] > -1 && lengths[i] > 0;

                var visitor = new ChangeTextVisitor(identificationModel, affectedPaths[i], newTexts[i], LadderServices.Visitor, editorState.Locus, true, replacePart, offsets[i], lengths[i]);
                LadderServices.Visitor.AcceptVisitor(visitor, dataModel);
                if (!visitor.Success)
                    return null;
            }

            return new ModificationPromise(() =>
            {
                for (int i = 0; i < affectedPaths.Count; i++)
                {
                    bool replacePart = offsets[i] > -1 && lengths[i] > 0;
                    var visitor = new ChangeTextVisitor(identificationModel, affectedPaths[i], newTexts[i], LadderServices.Visitor, editorState.Locus, false, replacePart, offsets[i], lengths[i]);
                    LadderServices.Visitor.AcceptVisitor(visitor, dataModel);
                    Debug.Assert(visitor.Success);

                    // The captured local is reassigned here, so step i + 1 runs its visitor on the
                    // model produced by step i.
                    dataModel = visitor.Result;
                    Debug.Assert(dataModel != null);

                    IIdentificationModel newIdentificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel);
                    // Paths from index i + 1 onward are handed over together with the old and new
                    // identification models. This lets them be adjusted to the model just produced
                    // before their own visitor runs.
                    CommonHelper.UpdatePaths(affectedPaths, identificationModel, newIdentificationModel, i + 1);
                    identificationModel = newIdentificationModel;
                }

                int[] remainingNetworks;
                Dictionary<ILadderPath, ILadderPath> mappedPaths;
                // A single normalization pass covers all edited paths, and the result then reports
                // an empty affected-path array.
                dataModel = LadderServices.Normalization.Normalize(dataModel, affectedPaths, out remainingNetworks, out mappedPaths);
                identificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel);
                ILadderPath[] remainingAffectedPaths = {  };
                return new ModificationResult(dataModel, identificationModel, remainingAffectedPaths);
            });
        }
    }
}
