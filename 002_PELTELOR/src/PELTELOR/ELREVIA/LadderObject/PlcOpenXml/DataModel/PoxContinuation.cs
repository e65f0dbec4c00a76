/*
 * Wraps a deserialized FBD continuation, which has only an output side: it records the output
 * expression but no input references, and conversion to a ladder element throws
 * NotSupportedException.
 */
using System;

// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    internal sealed class PoxContinuation : PoxItemBase<bodyFBDContinuation>
    {
        public PoxContinuation(object contination)
            : base(
                contination,
                c => c.localId,
                   null,
                   c => c.connectionPointOut)
        {
        }

        public override ILadderElement CreateElement()
        {
            throw new NotSupportedException("<continuation> elements are not supported.");
        }
    }
}
