using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification.Visitors;
using PELTELOR.ELREVIA.LadderObject.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Operations
{
    /// <summary>
    /// Builds insert operations for pasted or dropped rungs and elements. Each public method
    /// returns null when nothing can be inserted, otherwise a promise that applies the change when
    /// run.
    /// </summary>
    internal static class InsertOperation
    {
        public static ModificationPromise Insert(ILadderElement[] newElements, EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(newElements, nameof(newElements));
            ExceptionUtil.VerifyNotNull(editorState, nameof(editorState));

            if (newElements.Length == 0)
            {
                return null; // No objects to insert
            }
            else if (newElements.Length == 1 && newElements.QuickFirst().IsParallel())
            {
                return null; // No valid parallel element
            }

            // The elements must form a valid sequence as a whole; one bad element rejects the
            // whole insert.
            var newSequence = new Sequence(newElements);
            if (!newSequence.IsValid())
            {
                return null; // Elements do not form a valid sequence, so they will not be inserted
            }

            var identificationModel = editorState.IdentificationModel;
            // The drop path is adapted here, before the switch, so the switch sees the adjusted
            // part, not the raw drop location.
            var dropPath = MaybeAdaptDropPathForEditOperationKind(editorState, false);
            var newObjects = newSequence.Elements;

            Func<bool, ModificationVisitorBase> constructVisitor;

            // multi w/ parallel start -> has already been checked
            // multi w/ parallel end -> no visual good solution


            var multiSelection = (newElements.Length > 1);
            switch (dropPath.Part)
            {
                // single and multi w/ normal parallel -> replace element, complicated with parallel open structure
                case LadderPathPart.LeftGap:
                case LadderPathPart.None:
                case LadderPathPart.OperandExpression:
                    // Dropping onto an element, its left gap or an operand means replacing that
                    // element, so the part is stripped to address the element itself.
                    dropPath = dropPath.WithoutPart();

                    if (newElements.Length == 1)
                    {
                        constructVisitor =
                        (dryRun) => new ReplaceVisitor(identificationModel, dropPath, newElements[0], LadderServices.Visitor, dryRun, false);
                    }
                    else
                    {
                        // Several elements cannot replace one element directly, so they are
                        // wrapped into a single parallel open structure first.
                        var wrappedElements = new ParallelOpen(newSequence);
                        constructVisitor =
                        (dryRun) => new ReplaceVisitor(identificationModel, dropPath, wrappedElements, LadderServices.Visitor, dryRun, multiSelection);
                    }
                    break;

                case LadderPathPart.Before:
                    constructVisitor =
                    (dryRun) => new InsertElementsBeforeVisitor(identificationModel, dropPath, newSequence, LadderServices.Visitor, dryRun, multiSelection);
                    break;
                case LadderPathPart.Last:
                    constructVisitor =
                    (dryRun) => new InsertElementsLastVisitor(identificationModel, dropPath, newSequence, LadderServices.Visitor, dryRun, multiSelection);
                    break;

                case LadderPathPart.Above:
                    constructVisitor =
                    (dryRun) => new InsertElementsParallelOpenVisitor(identificationModel, dropPath, newSequence, true, LadderServices.Visitor, dryRun, multiSelection);
                    break;
                case LadderPathPart.Below:
                    constructVisitor =
                    (dryRun) => new InsertElementsParallelOpenVisitor(identificationModel, dropPath, newSequence, false, LadderServices.Visitor, dryRun, multiSelection);
                    break;

                default:
                    constructVisitor = null;
                    break;
            }

            // A null visitor factory (an unhandled drop part) makes PerformOperation return null,
            // so an unknown drop spot inserts nothing.
            return PerformOperation(editorState.DataModel, newObjects, constructVisitor);
        }

        public static ModificationPromise Insert(Network[] newNetworks, EditorState editorState)
        {
            ExceptionUtil.VerifyNotNull(newNetworks, nameof(newNetworks));
            ExceptionUtil.VerifyNotNull(editorState, nameof(editorState));

            if (newNetworks.Length == 0)
            {
                return null; // No objects to insert
            }

            var unusedIds = new List<Network>();

            // make sure all ids of new networks are unique
            foreach (var n in newNetworks)
            {
                // Only the id is used for the lookup, so a match means the id is taken, whatever
                // object holds it.
                var path = new LadderPath(n.Id);

                var objectWithSameId = editorState.IdentificationModel.GetObject(path);
                if (objectWithSameId != null)
                {
                    // A network whose id already exists in the model is copied with a null id,
                    // keeping its other content, so the ids of inserted networks never clash with
                    // existing ones.
                    unusedIds.Add(new Network(null, n.Title, n.Comment, n.Label, n.OutCommented, n.Sequence));
                }
                else
                {
                    unusedIds.Add(n);
                }
            }

            newNetworks = unusedIds.ToArray();

            var newObjects = newNetworks;

            // Network inserts pass true so that a network drop is not moved to the right gap of
            // its sequence.
            var refinedDropPath = MaybeAdaptDropPathForEditOperationKind(editorState, true);

            return PerformOperation(editorState.DataModel, newObjects,
              (dryRun) => new InsertNetworksVisitor(editorState.IdentificationModel, refinedDropPath, newNetworks, LadderServices.Visitor, dryRun));
        }

        private static ILadderPath MaybeAdaptDropPathForEditOperationKind(EditorState editorstate, bool isInsertNetwork)
        {
            ILadderPath result;

            // Variant A runs first and claims every edit kind except DragDrop; Variant B only
            // handles DragDrop, so at most one of them adapts the path.
            if (MaybeAdaptDropPathForEditOperationKind_Variant_A(editorstate, isInsertNetwork, out result))
            {
                return result;
            }
            if (MaybeAdaptDropPathForEditOperationKind_Variant_B(editorstate, isInsertNetwork, out result))
            {
                return result;
            }

            // else: don't react
            return editorstate.DropPath;
        }

        /// <summary>
        /// Perform operation depending on EditorState's DropPath. A compatible LadderObjekt is replaced. A new, incompatible LadderObject is inserted as a new parallel open structure.
        /// </summary>
        private static bool MaybeAdaptDropPathForEditOperationKind_Variant_A(EditorState editorstate, bool isInsertNetwork, out ILadderPath result)
        {
            result = editorstate.DropPath;

            // --> apply network adaption and stop
            if (MaybeAdaptDropPathForEditOperationKind_HandleNetworkSelection(editorstate, result, isInsertNetwork, ref result))
            {
                return true;
            }

            // IMPORTANT: RightGap Einfuegepunkte (z.B. unten rechts am Netzwerk) sind *exklusiv* dafuer da an das Ende des Netzwerks Elemente einzufuegen!    

            // --> These cases don't need special adaption: paste, paste last and "a selection without gaps" are handled properly
            if ((editorstate.KindOfEdit == KindOfEdit.Command) || (editorstate.KindOfEdit == KindOfEdit.PasteLast) || (editorstate.KindOfEdit == KindOfEdit.NoGaps))
            {
                // Returning true with the unchanged path stops Variant B from adapting these edit
                // kinds.
                return true;
            }

            if (editorstate.KindOfEdit == KindOfEdit.PasteExisting)
            {
                var oldPath = editorstate.DropPath;

                // --> elements of a network are transformed into a parallel open structure; a
                // network itself (no element path) takes the pasted networks before it
                if ((oldPath.Part == LadderPathPart.None && oldPath.ElementPath.Length > 0) && isInsertNetwork)
                {
                    result = oldPath.WithPart(LadderPathPart.Before);
                }

                return true;
            }

            // False hands DragDrop and any other edit kind on to Variant B.
            return false;
        }

        /// <summary>
        /// Perform operation depending on a potential drop below or right of a block
        /// </summary>
        private static bool MaybeAdaptDropPathForEditOperationKind_Variant_B_HandleBlockLikesAndNetworks(EditorState editorstate, ILadderPath oldPath, bool isInsertNetwork, ref ILadderPath result)
        {
            // when dealing with blocks: normalize drop path to parallel start or last element of parallel start input or output connection (even if adjusting drop location)
            // when dealing with networks: fallthrough to mapping network; networks dropped on a
            // network (no element path) keep that target
            if ((oldPath.Part == LadderPathPart.None && !(isInsertNetwork && oldPath.ElementPath.Length == 0)) || oldPath.Part == LadderPathPart.Network || oldPath.Part == LadderPathPart.LeftGap)
            {
                var model = editorstate.IdentificationModel;
                // The part is stripped to get the object under the drop, which decides how the
                // drop is redirected.
                var parentObject = model.GetObject(oldPath.WithoutPart());

                // block placed below Block -> return last (by index) item of the mainInputModel
                if (parentObject is Block block)
                {
                    var mainInputIndex = block.GetMainInputIndex();
                    // note: block might not have input if all of its in- and outputs are deleted
                    if (mainInputIndex != null)
                    {
                        var input = block.Inputs[mainInputIndex.Value];
                        var sequence = input.Sequence;

                        var blockMainInputPath = model.GetPath(sequence);
                        // The drop goes to the right gap of the block's main input sequence, so
                        // the new elements are appended at its end. If that sequence has no path,
                        // false is returned and operand handling is tried next.
                        result = blockMainInputPath?.WithPart(LadderPathPart.Last);

                        return result != null;
                    }
                }

                // st block placed below STBlock -> returns last (bx index) item of the mainInputModel
                if (parentObject is StructuredTextBlock stblock)
                {
                    var sequence = stblock.Input.Sequence;

                    var blockMainInputPath = model.GetPath(sequence);
                    result = blockMainInputPath.WithPart(LadderPathPart.Last);

                    return true;
                }

                // This is checked after the block cases so that a drop on a block is not mistaken
                // for a network drop.
                if (MaybeAdaptDropPathForEditOperationKind_HandleNetworkSelection(editorstate, oldPath, isInsertNetwork, ref result))
                {
                    return true;
                }

                // other drop path
                result = oldPath.WithPart(LadderPathPart.Before);
                return true;
            }

            return false;
        }

        private static bool MaybeAdaptDropPathForEditOperationKind_Variant_B_HandleOperands(EditorState editorstate, ILadderPath oldPath, ref ILadderPath result)
        {
            if (oldPath.Part == LadderPathPart.OperandExpression)
            {
                // The operand path, minus its part, has a parent; that parent is the element the
                // operand belongs to.
                var path = oldPath.WithoutPart().GetParent();
                var targetObject = editorstate.IdentificationModel.GetObject(path.WithoutPart());

                // if target is not an input variable, insert it before the parent object, otherwise keep original drop place, because inVariable is on the middle.
                if (!(targetObject is InVariable))
                {
                    result = path.WithPart(LadderPathPart.Before);
                }

                return true;
            }

            return false;
        }

        private static bool MaybeAdaptDropPathForEditOperationKind_Variant_B(EditorState editorstate, bool isInsertNetwork, out ILadderPath result)
        {
            result = editorstate.DropPath;

            // implicitly adaption by certain elements. also.. it's just a combining of variant A var variant B wich seems to be wrong.. 
            if (editorstate.KindOfEdit != KindOfEdit.DnDExisting)
            {
                return false;
            }

            var oldPath = editorstate.DropPath;
            if (MaybeAdaptDropPathForEditOperationKind_Variant_B_HandleBlockLikesAndNetworks(editorstate, oldPath, isInsertNetwork, ref result))
            {
                return true;
            }

            if (MaybeAdaptDropPathForEditOperationKind_Variant_B_HandleOperands(editorstate, oldPath, ref result))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Map Network selection punting element into last element above path.
        /// </summary>
        private static bool MaybeAdaptDropPathForEditOperationKind_HandleNetworkSelection(EditorState editorstate, ILadderPath oldPath, bool isInsertNetwork, ref ILadderPath result)
        {
            // When drop path is network, we have to move the drop to the right (last element). if it is not a network drop, return simply old drop path.
            if ((oldPath.Part == LadderPathPart.None && oldPath.ElementPath.Length == 0) && !isInsertNetwork)
            {
                var sequencePath = oldPath.Descend(0);
                var sequence = editorstate.IdentificationModel.GetObject(sequencePath);

                // The object at index 0 is redirected only when it really is a sequence; otherwise
                // the caller keeps looking.
                if (sequence is Sequence)
                {
                    result = sequencePath.WithPart(LadderPathPart.Last);
                    return true;
                }
            }

            return false;
        }

        private static ModificationPromise PerformOperation(LadderDataModel dataModel, object[] newObjects,
          Func<bool, ModificationVisitorBase> constructVisitor)
        {
            if (constructVisitor == null)
            {
                return null;
            }

            // Apply the transformation in dry-run mode to see whether the operation is successful
            var visitor = constructVisitor(true);
            LadderServices.Visitor.AcceptVisitor(visitor, dataModel);
            if (!visitor.Success)
            {
                return null; // Insertion of the objects was not possible
            }

            // The real change is deferred until the promise is run and is rebuilt by the same
            // factory, with dryRun false.
            return new ModificationPromise(() =>
            {
                // Apply the transformation
                var realVisitor = constructVisitor(false);
                LadderServices.Visitor.AcceptVisitor(realVisitor, dataModel);
                Debug.Assert(realVisitor.Success); // If the dry run was successful, the modification transformation must be successful, too
                var newDataModel = realVisitor.Result;
                Debug.Assert(newDataModel != null);

                var idModel = LadderServices.Identification.CreateIdentificationModel(newDataModel);
                // Paths are taken before normalization because normalizing can move or merge
                // objects; the map links old paths to new ones.
                var affectedPaths = CalculateAffectedPaths(newObjects, realVisitor, idModel);

                // Normalize the data model

                ILadderPath[] affectedPathsAfterNormalize;
                int[] normalizeDiffTable; // Not needed
                Dictionary<ILadderPath, ILadderPath> normalizationMap;
                newDataModel = LadderServices.Normalization.Normalize(newDataModel, affectedPaths, out normalizeDiffTable, out normalizationMap);
                var identificationModel = LadderServices.Identification.CreateIdentificationModel(newDataModel);
                // The second pass finds each new object again after normalization, falling back
                // through the replaced objects and the normalization map.
                affectedPathsAfterNormalize = CalculateAffectedPaths(newObjects, realVisitor, identificationModel, idModel, normalizationMap);
                return new ModificationResult(newDataModel, identificationModel, affectedPathsAfterNormalize);
            });
        }

        private static ILadderPath[] CalculateAffectedPaths(IEnumerable<object> objects, ModificationVisitorBase visitor, IIdentificationModel identificationModel)
        {
            return objects
          .Select(o =>
          {
              object o_orig;
              // Objects that the visitor replaced are looked up by their replacement, so affected
              // paths point at what is really in the model.
              if (!visitor.ReplacedObjects.TryGetValue(o, out o_orig))
              {
                  o_orig = o;
              }
              return identificationModel.GetPath(o_orig);
          })
          .Where(p => p != null).ToArray();
        }

        private static ILadderPath[] CalculateAffectedPaths(IEnumerable<object> newObjects, ModificationVisitorBase visitor,
          IIdentificationModel newIdentificationModel, IIdentificationModel identificationModelBeforeNormalize, Dictionary<ILadderPath, ILadderPath> normalisationMap)
        {
            return newObjects
              .Select(obj =>
              {
                  var path = newIdentificationModel.GetPath(obj);
                  if (path != null)
                  {
                      return path;
                  }

                  // Find out whether the object was replaced
                  object oldObject;
                  visitor.ReplacedObjects.TryGetValue(obj, out oldObject);
                  // If so, use the new object to locate the path after the normalization
                  if (oldObject != null)
                  {
                      path = newIdentificationModel.GetPath(oldObject);
                  }

                  if (path == null && oldObject != null)
                  {
                      var p = identificationModelBeforeNormalize.GetPath(oldObject);
                      if (p != null)
                      {
                          // If the replaced object moved during normalization, its old path is
                          // translated through the map; with no entry, the path stays null and is
                          // filtered out.
                          normalisationMap.TryGetValue(p, out path);
                      }
                  }

                  return path;
              })
              .Where(p => p != null).ToArray();
        }
    }
}
