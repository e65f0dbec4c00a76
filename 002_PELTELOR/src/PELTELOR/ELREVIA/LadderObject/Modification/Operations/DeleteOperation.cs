/*
 * Builds a deferred deletion of the selected ladder objects. Delete rejects the request with null
 * unless CanDelete finds the selection non-empty, fully resolvable and containing something
 * selectable. The promise deletes paths in descending LadderPathComparer order, one at a time,
 * with each step replacing the data model and identification model through ref parameters. Each
 * deletion yields a path to select afterward, either a neighbouring network or the nearest
 * selectable element found by walking backward. After one normalization pass these paths are
 * translated through the normalization's path map and returned as the affected paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification.Visitors;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Operations
{
    internal static class DeleteOperation
    {
        public static ModificationPromise Delete(EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(editorState, "editorState");

            if (!CanDelete(editorState))
                return null;

            return new ModificationPromise(() =>
            {
                LadderDataModel dataModel = editorState.DataModel;
                IIdentificationModel identificationModel = editorState.IdentificationModel;

                // OrderByDescending is lazy, so it is enumerated once by the loop and again by
                // Normalize, and both times it yields the same order.
                IEnumerable<ILadderPath> orderedPaths = editorState.Selection.OrderByDescending(path => path, LadderPathComparer.Instance);
                HashSet<ILadderPath> affectedPaths = new HashSet<ILadderPath>();
                // This identification model of the untouched data lets DeleteSingle find an object
                // again after earlier deletions have moved its path.
                IIdentificationModel originalIdentificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel);
                foreach (ILadderPath path in orderedPaths)
                {
                    DeleteSingle(path, originalIdentificationModel, ref dataModel, ref identificationModel, affectedPaths);
                }

                int[] remainingNetworks;
                Dictionary<ILadderPath, ILadderPath> mappedPaths;
                dataModel = LadderServices.Normalization.Normalize(dataModel, orderedPaths, out remainingNetworks, out mappedPaths);

                IIdentificationModel newIdentificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel);

                // Drops the empty-id network path, which DeleteSingleNetwork produces once no
                // network remains, so that path is not mapped or returned.
                affectedPaths.Remove(new LadderPath(""));
                List<ILadderPath> remainingAffectedPaths = GetMappedAffectedPaths(affectedPaths, mappedPaths, newIdentificationModel);

                // When every network is gone and nothing remains to select, a Network-part path
                // with an empty id becomes the only affected path.
                if (!dataModel.Networks.Any() && !remainingAffectedPaths.Any())
                    remainingAffectedPaths.Add(new LadderPath(String.Empty).WithPart(LadderPathPart.Network));

                // Distinct is applied because several deletions can settle on the same neighbour.
                return new ModificationResult(dataModel, newIdentificationModel, remainingAffectedPaths.Distinct().ToArray());
            });
        }

        /// <summary>
        /// When normalization moved a path, the mapped path is used, or the first element of a
        /// sequence found there if that element is selectable. A path that was not moved is kept
        /// only if it still resolves to an object in the new model.
        /// </summary>
        private static List<ILadderPath> GetMappedAffectedPaths(HashSet<ILadderPath> affectedPaths, Dictionary<ILadderPath, ILadderPath> mappedPaths, IIdentificationModel newIdentificationModel)
        {
            var remainingAffectedPaths = new List<ILadderPath>();
            foreach (ILadderPath affectedPath in affectedPaths)
            {
                ILadderPath mappedPath;
                mappedPaths.TryGetValue(affectedPath, out mappedPath);
                if (mappedPath != null)
                {
                    // if in case we need to select a sequence...
                    ILadderPath newPath;
                    if (HasSelectableSequence(newIdentificationModel.GetObject(mappedPath), newIdentificationModel, out newPath))
                        remainingAffectedPaths.Add(newPath);
                    else
                        remainingAffectedPaths.Add(mappedPath);
                }
                else
                {
                    object obj = newIdentificationModel.GetObject(affectedPath);
                    if (obj != null)
                        remainingAffectedPaths.Add(affectedPath);
                }
            }
            return remainingAffectedPaths;
        }

        private static bool CanDelete(EditorState editorState)
        {
            if (!editorState.Selection.Any())
                return false;
            // If any selected path fails to resolve, the whole deletion is refused.
            if (editorState.Selection.FirstOrDefault(path => editorState.IdentificationModel.GetObject(path) == null) != null)
                return false;
            // The double negation amounts to Any: at least one selected object must be selectable.
            return !editorState.Selection.All(path => !IsSelectable(editorState.IdentificationModel.GetObject(path), editorState.IdentificationModel));
        }

        private static void DeleteSingle(ILadderPath path, IIdentificationModel originalIdentificationModel, ref LadderDataModel dataModel, ref IIdentificationModel identificationModel, ISet<ILadderPath> affectedPaths)
        {
            // A path that no longer resolves to something selectable is re-resolved through the
            // object at that path in the original model. If that object was not selectable either,
            // the path is skipped and nothing is added to affectedPaths.
            if (!IsSelectable(identificationModel.GetObject(path), identificationModel))
            {
                object originalObj = originalIdentificationModel.GetObject(path);
                if (originalObj != null && IsSelectable(originalObj, originalIdentificationModel))
                    path = identificationModel.GetPath(originalObj);
                else
                    return;
            }

            // An empty element path addresses a whole network.
            ILadderPath remainingPath = path.ElementPath.Length == 0
                ? DeleteSingleNetwork(path, ref dataModel, ref identificationModel)
                : DeleteSingleElement(path, ref dataModel, ref identificationModel);

            affectedPaths.Add(remainingPath);
        }

        private static ILadderPath DeleteSingleNetwork(ILadderPath path, ref LadderDataModel dataModel, ref IIdentificationModel identificationModel)
        {
            // The index is taken before deletion so that afterward the network now sitting at that
            // index is chosen. For example, deleting index 2 of 5 picks the former index 3, and
            // deleting the last of 5 picks the new last one at index 3; an empty model gives an
            // empty id.
            int networkIndex = Array.FindIndex(dataModel.Networks, network => network.Id == path.NetworkId);
            Debug.Assert(networkIndex >= 0);

            var visitor = new DeleteVisitor(identificationModel, path, LadderServices.Visitor);
            LadderServices.Visitor.AcceptVisitor(visitor, dataModel);
            Debug.Assert(visitor.Success);

            dataModel = visitor.Result;
            Debug.Assert(dataModel != null);
            identificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel);

            string networkId;
            if (networkIndex < dataModel.Networks.Length)
                networkId = dataModel.Networks[networkIndex].Id;
            else if (dataModel.Networks.Length != 0)
                networkId = dataModel.Networks.QuickLast().Id;
            else
                networkId = String.Empty;
            return new LadderPath(networkId, new ushort[] { }, LadderPathPart.None);
        }

        private static ILadderPath DeleteSingleElement(ILadderPath path, ref LadderDataModel dataModel, ref IIdentificationModel identificationModel)
        {
            var visitor = new DeleteVisitor(identificationModel, path, LadderServices.Visitor);
            LadderServices.Visitor.AcceptVisitor(visitor, dataModel);
            Debug.Assert(visitor.Success);

            dataModel = visitor.Result;
            Debug.Assert(dataModel != null);
            IIdentificationModel newIdentificationModel = LadderServices.Identification.CreateIdentificationModel(dataModel);
            // identificationModel still holds the pre-deletion model here, which
            // GetNearSelectablePath needs to resolve the removed object's old path.
            ILadderPath remainingPath = GetNearSelectablePath(path, identificationModel, newIdentificationModel, visitor.ReplacedObjects);
            identificationModel = newIdentificationModel;

            return remainingPath;
        }

        /// <summary>
        /// Walks backward with GetPrevious. At each path it first tries the replacement of the old
        /// object from ReplacedObjects, then the object now at that path in the new model. A
        /// candidate is accepted if it is selectable itself or is a sequence whose first element is
        /// selectable, and null is returned once the paths run out.
        /// </summary>
        private static ILadderPath GetNearSelectablePath(ILadderPath path, IIdentificationModel oldIdentificationModel, IIdentificationModel newIdentificationModel, Dictionary<object, object> replacedObjectsDict)
        {
            while (path != null)
            {
                object oldObject = oldIdentificationModel.GetObject(path);
                if (oldObject != null)
                {
                    object newObject;
                    replacedObjectsDict.TryGetValue(oldObject, out newObject);
                    // With a null identification model, an empty open-branch sequence never counts
                    // as selectable here; only the listed object types do.
                    if (IsSelectable(newObject, null))
                        return path;

                    ILadderPath newPath;
                    if (HasSelectableSequence(newObject, newIdentificationModel, out newPath))
                        return newPath;
                }

                object obj = newIdentificationModel.GetObject(path);
                if (IsSelectable(obj, null))
                    return path;

                ILadderPath otherNewPath;
                if (HasSelectableSequence(obj, newIdentificationModel, out otherNewPath))
                    return otherNewPath;

                path = path.GetPrevious();
            }
            return null;
        }

        private static bool HasSelectableSequence(object obj, IIdentificationModel identificationModel, out ILadderPath newPath)
        {
            newPath = null;
            var sequence = obj as Sequence;
            if (sequence != null && sequence.Elements.Any())
            {
                newPath = identificationModel.GetPath(sequence.Elements.QuickFirst());
                if (IsSelectable(identificationModel.GetObject(newPath), identificationModel))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A null object matches none of the listed types and returns false; an empty sequence of
        /// kind ParallelOpenBranch qualifies only when a model is supplied to determine its kind.
        /// </summary>
        private static bool IsSelectable(object obj, IIdentificationModel identModel)
        {
            if (obj is Network || obj is Contact || obj is Coil || obj is Jump || obj is Return ||
                obj is InVariable || obj is OutVariable || obj is Block ||
                obj is StructuredTextBlock)
                return true;

            var otherSequence = obj as Sequence;
            return identModel != null && otherSequence != null && otherSequence.IsEmpty() && otherSequence.GetKind(identModel) == KindOfSequence.ParallelOpenBranch;
        }
    }
}
