/*
 * Wraps a deserialized FBD action block so its local id and single input connection are recorded,
 * while turning it into a ladder element always throws NotSupportedException.
 */
using System;

// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    internal sealed class PoxActionBlock : PoxItemBase<bodyFBDActionBlock>
    {
        public PoxActionBlock(object actionBlock)
            : base(
                actionBlock,
                ab => ab.localId,
                ab        => ab.connectionPointIn,
                null)
        {
        }

        public override ILadderElement CreateElement()
        {
            throw new NotSupportedException("<actionBlock> elements are not supported.");
        }
    }
}
