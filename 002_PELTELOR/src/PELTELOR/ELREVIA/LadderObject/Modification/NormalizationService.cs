using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.Analysis;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification.Visitors;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification
{
    /// <summary>
    /// The normalization service to normalize networks and datamodel.
    /// </summary>
    [TypeGuid("{BDFB1754-49AC-4CFC-8787-179384CCF04F}")]
    public sealed class NormalizationService : INormalizationService
    {
        /// <summary>
        /// Normalizes a data model.
        /// </summary>
        /// <param name="dataModel">the data model to normalize</param>
        /// <param name="changedNetworkIndices">the indices of the networks that were changed</param>
        /// <param name="mappedPaths">paths that were changed mapped to the old paths</param>
        /// <returns>the normalized data model</returns>
        public LadderDataModel Normalize(LadderDataModel dataModel, out int[] changedNetworkIndices, out Dictionary<ILadderPath, ILadderPath> mappedPaths )
        {
            // Every network is treated as affected.
            return Normalize(dataModel, _ => true, out changedNetworkIndices, out mappedPaths);
        }

        /// <summary>
        /// Normalizes a data model.
        /// </summary>
        /// <param name="dataModel">the data model to normalize</param>
        /// <param name="affectedPath">path after that has been changed</param>
        /// <param name="changedNetworkIndices">the indices of the networks that were changed</param>
        /// <param name="mappedPaths">paths that were changed mapped to the old paths</param>
        /// <returns>the normalized data model</returns>
        public LadderDataModel Normalize(LadderDataModel dataModel, ILadderPath affectedPath, out int[] changedNetworkIndices, out Dictionary<ILadderPath, ILadderPath> mappedPaths)
        {
            // A null affectedPath matches only networks whose Id is null, so normally nothing is
            // normalized.
            return Normalize(dataModel, network => network.Id == affectedPath?.NetworkId, out changedNetworkIndices, out mappedPaths);
        }

        /// <summary>
        /// Normalizes a data model.
        /// </summary>
        /// <param name="dataModel">the data model to normalize</param>
        /// <param name="affectedPaths">path after that has been changed</param>
        /// <param name="changedNetworkIndices">the indices of the networks that were changed</param>
        /// <param name="mappedPaths">paths that were changed mapped to the old paths</param>
        /// <returns>the normalized data model</returns>
        public LadderDataModel Normalize(LadderDataModel dataModel, IEnumerable<ILadderPath> affectedPaths, out int[] changedNetworkIndices, out Dictionary<ILadderPath, ILadderPath> mappedPaths)
        {
            // Null paths contribute a null network id, and a null affectedPaths collection selects
            // no network at all.
            var affactedNetworkIds = affectedPaths?.Select(path => path?.NetworkId) ?? Enumerable.Empty<string>();
            var affactedNetworkIdSet = new HashSet<string>(affactedNetworkIds);
            return Normalize(dataModel, network => affactedNetworkIdSet.Contains(network.Id), out changedNetworkIndices, out mappedPaths);

        }
        private LadderDataModel Normalize(LadderDataModel dataModel, Func<Network, bool> isAffected, out int[] changedNetworkIndices,
            out Dictionary<ILadderPath, ILadderPath> mappedPaths)
        {
            ExceptionUtil.VerifyNotNull(dataModel, nameof(dataModel));
            ExceptionUtil.VerifyNotNull(isAffected, nameof(isAffected));
            var changedNetworks = new Dictionary<int, Network>();
            mappedPaths = new Dictionary<ILadderPath, ILadderPath>();
            // Unaffected or unchanged networks are skipped and keep their original instance in the
            // result.
            for (var index = 0; index < dataModel.Networks.Length; ++index)
            {
                var network = dataModel.Networks[index];
                if (!isAffected(network))
                    continue;
                var normalizedNetwork = Normalize(network, out var changed, out var networkMappedPaths);
                if (!changed)
                    continue;
                foreach (var kvp in networkMappedPaths)
                    mappedPaths.Add(kvp.Key, kvp.Value);
                changedNetworks[index] = normalizedNetwork;
            }
            changedNetworkIndices = changedNetworks.Keys.ToArray();
            // With nothing changed the same data model instance is returned, so callers can
            // compare by reference.
            if (changedNetworks.Count == 0)
                return dataModel;
            // A new model is built with the original network order; changed indices take the
            // normalized network, all others reuse the existing one.
            return new LadderDataModel(Enumerable.Range(0, dataModel.Networks.Length)
                .Select(n =>
                {
                    changedNetworks.TryGetValue(n, out var network);
                    return network ?? dataModel.Networks[n];
                })
                .ToArray());
        }

        /// <summary>
        /// Normalizes a single network.
        /// </summary>
        /// <param name="network">the network to normalize</param>
        /// <param name="changed">output whether the network was changed or not</param>
        /// <param name="mappedPaths">paths that get mapped to a different path after normalization</param>
        /// <returns>the normalized network</returns>
        public Network Normalize(Network network, out bool changed, out Dictionary<ILadderPath, ILadderPath> mappedPaths)
        {
            ExceptionUtil.VerifyNotNull(network, nameof(network));
            // The network is wrapped in a one-network model because identification and visitors
            // work on whole data models.
            var dataModel = new LadderDataModel(new[] { network });
            mappedPaths = new Dictionary<ILadderPath, ILadderPath>();
            changed = false;
            IIdentificationModel lastId = null;
            // The loop repeats until the detector finds nothing left to normalize; each pass fixes
            // one path, and the next pass rebuilds identification on the new model, so paths
            // always refer to the current shape.
            for (;;)
            {
                var idModel = LadderServices.Identification
                    .CreateIdentificationModel(dataModel, null);
                var detector = new Visitors.DetectNormalizationVisitor(idModel, LadderServices.Visitor);
                LadderServices.Visitor.AcceptVisitor(detector, dataModel);
                if (detector.NextPathToNormalize == null)
                    return dataModel.Networks.Single();
                changed = true;
                // Only the single path the detector reported is normalized per pass, so later
                // paths are found again against the updated model.
                var vistor = new NormalizeVisitor(idModel, detector.NextPathToNormalize, LadderServices.Visitor, false);
                LadderServices.Visitor.AcceptVisitor(vistor, dataModel);
                dataModel = vistor.Result;
                foreach (var kvp in vistor.ReplacedObjects)
                {
                    // Old paths are looked up in this pass's identification model, before the
                    // replacement, so they describe where the object was before this step.
                    var path = idModel.GetPath(kvp.Key);
                    if (path != null)
                        mappedPaths[path] = detector.NextPathToNormalize;
                    // An object replaced in this pass may have had a different path in the
                    // previous pass; that earlier path is also pointed at the new target, so
                    // chained moves still resolve from their older positions.
                    if (lastId != null)
                    {
                        var lastPath = lastId.GetPath(kvp.Key);
                        if (lastPath != null && !lastPath.Equals(path))
                            mappedPaths[lastPath] = detector.NextPathToNormalize;
                    }
                }

                // Kept so the next pass can map paths from this model's layout.
                lastId = idModel;
            }
        }
    }
}
