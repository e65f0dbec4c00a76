/*
 * Rewrites ladder networks by repeatedly asking a detection visitor for the next path to
 * sequentialize and applying a BlockSequentializer to it, until detection reports nothing left.
 * Alongside the rewrite it keeps a map from replaced objects to their replacements. The data model
 * overload runs the network overload on each network, or only on whitelisted ones, and merges the
 * per-network maps. It builds a new model only when some network changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Analysis;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification.Visitors;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification
{
    public sealed class BlockSequentializationService
    {
        public LadderDataModel Sequentialize(LadderDataModel dataModel, out bool changed, out Dictionary<object, object> replacedObjects, IEnumerable<Network> networkWhiteList = null)
        {
            ExceptionUtil.VerifyNotNull(dataModel, nameof(dataModel));

            changed = false;
            replacedObjects = new Dictionary<object, object>();

            var networks = new List<Network>();
            foreach (Network network in dataModel.Networks)
            {
                var sequNetwork = network;
                // A null whitelist means every network is processed. Networks outside the
                // whitelist are copied into the result unchanged.
                if (networkWhiteList is null || networkWhiteList.Contains(network))
                {
                    sequNetwork = Sequentialize(network, out bool networkChanged, out var repNw);

                    if (networkChanged)
                    {
                        changed = true;
                        foreach (var repl in repNw)
                            replacedObjects[repl.Key] = repl.Value;
                    }
                }
                networks.Add(sequNetwork);
            }

            // When nothing changed, the caller gets back the very same data model instance.
            if (!changed)
                return dataModel;

            return new LadderDataModel(networks.ToArray());
        }

        public Network Sequentialize(Network network, out bool changed, out Dictionary<object, object> replacedObjects)
        {
            ExceptionUtil.VerifyNotNull(network, nameof(network));

            // The network is wrapped in a one-network data model because the identification and
            // visitor services operate on data models.
            var dataModel = new LadderDataModel(new Network[] { network });
            changed = false;
            replacedObjects = new Dictionary<object, object>();

            // Ends only when detection finds no path. Each round rebuilds the identification model
            // from the current data model, since the previous rewrite replaced it.
            while (true)
            {
                var identModel = LadderServices.Identification.CreateIdentificationModel(dataModel, (IEnumerable<Network>)null);
                var detectVisitor = new DetectBlockSequentializationVisitor(identModel, LadderServices.Visitor);
                LadderServices.Visitor.AcceptVisitor(detectVisitor, dataModel);

                if (detectVisitor.NextPathToSequentialize is null)
                    return dataModel.Networks.Single();

                changed = true;
                var sequentializer = new BlockSequentializer(identModel, detectVisitor.NextPathToSequentialize, LadderServices.Visitor, false);
                LadderServices.Visitor.AcceptVisitor(sequentializer, dataModel);

                // Folds this round's replacements into the accumulated map so that earlier keys
                // follow chained rewrites.
                UpdateReplacedObjects(replacedObjects, sequentializer.ReplacedObjects);
                dataModel = sequentializer.Result;
            }
        }

        /// <summary>
        /// Chains replacements. If the map already holds A→B and the new round reports B→C, the
        /// entry becomes A→C, so keys stay objects from the original input. An unmatched new key
        /// such as D→E is added as it is. Matching compares by reference through ==.
        /// </summary>
        private void UpdateReplacedObjects(Dictionary<object, object> oldReplacedObjects, Dictionary<object, object> newReplacedObjects)
        {
            foreach(var kvpNew in newReplacedObjects)
            {
                // FirstOrDefault yields a default pair with a null Key when nothing matches. When
                // values repeat, only the first matching entry is redirected.
                var found = oldReplacedObjects.FirstOrDefault(kvpOld => kvpOld.Value == kvpNew.Key).Key;
                if (found != null)
                    oldReplacedObjects[found] = kvpNew.Value;
                else
                    oldReplacedObjects[kvpNew.Key] = kvpNew.Value;
            }
        }
    }
}
