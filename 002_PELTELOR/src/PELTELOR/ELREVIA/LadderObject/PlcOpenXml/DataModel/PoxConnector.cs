/*
 * Wraps a deserialized FBD connector, keeping its local id and the references from its single
 * input connection; it has no output, and conversion to a ladder element throws
 * NotSupportedException.
 */
using System;

// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    internal sealed class PoxConnector : PoxItemBase<bodyFBDConnector>
    {
        public PoxConnector(object connector)
            : base(
                connector,
                c => c.localId,
                   c => c.connectionPointIn,
                   null)
        {
        }

        public override ILadderElement CreateElement()
        {
            throw new NotSupportedException("<connector> elements are not supported.");
        }
    }
}
