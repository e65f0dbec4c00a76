/*
 * Wraps a deserialized FBD error element without any connections, so it contributes only its local
 * id; conversion to a ladder element throws NotSupportedException.
 */
using System;

// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    internal sealed class PoxError : PoxItemBase<bodyFBDError>
    {
        public PoxError(object error)
            : base(
                error,
                e => e.localId,
                getConnectionPointIn: null,
                getConnectionPointOut: null)
        {
        }

        public override ILadderElement CreateElement()
        {
            throw new NotSupportedException("<error> elements are not supported.");
        }
    }
}
