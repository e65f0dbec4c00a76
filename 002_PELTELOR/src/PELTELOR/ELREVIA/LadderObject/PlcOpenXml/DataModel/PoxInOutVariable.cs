// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    internal sealed class PoxInOutVariable : PoxItemBase<bodyFBDInOutVariable>
    {
        public PoxInOutVariable(object inOutVariable)
            :   base(
                    inOutVariable,
                    iov => iov.localId,
                    iov => iov.connectionPointIn,
                    iov => iov.connectionPointOut)
        {
        }

        /// <summary>
        /// Only the input-side flags negatedIn, edgeIn and storageIn feed the operand's modifier,
        /// even though connections are recorded on both sides of the element.
        /// </summary>
        public override ILadderElement CreateElement()
        {
            return new InVariable(CreateOperand(_inner.expression, _inner.negatedIn, _inner.edgeIn, _inner.storageIn, _inner.documentation));
        }
    }
}
