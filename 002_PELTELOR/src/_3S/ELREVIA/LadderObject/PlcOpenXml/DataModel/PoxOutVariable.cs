using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    /// <summary>
    /// Represents an 'outVariable' element.
    /// </summary>
    internal sealed class PoxOutVariable : PoxItemBase<bodyFBDOutVariable>
    {
        /// <summary>
        /// Initializes a new <see cref="PoxOutVariable"/> instance for the specified <see cref="bodyFBDOutVariable"/> element.
        /// </summary>
        /// <param name="outVariable">A <see cref="bodyFBDOutVariable"/> instance representing an 'outVariable' element.</param>
        public PoxOutVariable(object outVariable) : base(outVariable,
            ov => ov.localId,
            ov => ov.connectionPointIn,
            null)
        {
        }

        /// <inheritdoc />
        public override ILadderElement CreateElement()
        {
            // All operand details come from the element's attributes; negation, edge and storage
            // are passed as read.
            return new OutVariable(CreateOperand(_inner.expression, _inner.negated, _inner.edge, _inner.storage, _inner.documentation));
        }
    }
}
