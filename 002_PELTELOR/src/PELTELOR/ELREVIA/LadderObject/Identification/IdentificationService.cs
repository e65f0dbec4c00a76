/*
 * LadderPathComparer is a single shared IComparer that orders ladder paths by their own CompareTo
 * after checking that the first argument is not null. IdentificationService builds an
 * identification model by running CreateIdentificationModelVisitor over a data model, with an
 * optional network whitelist passed to it, and creates or parses LadderPath values.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Identification
{
    internal sealed class LadderPathComparer : IComparer<ILadderPath>
    {
        private LadderPathComparer() { }

        public int Compare(ILadderPath x, ILadderPath y)
        {
            // Only x is checked; y goes to CompareTo unchanged, so how a null y is handled depends
            // on the path implementation.
            Util.ExceptionUtil.VerifyNotNull(x, nameof(x));
            return x.CompareTo(y);
        }

        public static readonly LadderPathComparer Instance = new LadderPathComparer();
    }

    [TypeGuid("{C9A56845-3689-41F9-BD17-6013542AD521}")]
    public sealed class IdentificationService : IIdentificationService
    {
        public IIdentificationModel CreateIdentificationModel(LadderDataModel dataModel, IEnumerable<Network>? networkWhitelist = null)
        {
            Util.ExceptionUtil.VerifyNotNull(dataModel, nameof(dataModel));
            ILadderVisitorService visitor = LadderServices.Visitor;
            CreateIdentificationModelVisitor result = new CreateIdentificationModelVisitor(networkWhitelist, visitor);
            visitor.AcceptVisitor(result, dataModel);
            return result.Result;
        }

        public ILadderPath CreatePath(string networkId, params ushort[] elementPath)
        {
            return new LadderPath(networkId, elementPath);
        }

        public ILadderPath ParsePath(string spec)
        {
            return new LadderPath(spec);
        }

    }
}
