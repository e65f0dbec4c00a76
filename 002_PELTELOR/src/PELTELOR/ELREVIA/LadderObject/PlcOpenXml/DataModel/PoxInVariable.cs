// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    internal sealed class PoxInVariable : PoxItemBase<bodyFBDInVariable>
    {
        /// <summary>
        /// An in-variable has no input connection, so only its output expression is recorded;
        /// CreateElement turns the expression into an InVariable operand with negation, edge,
        /// storage modifiers and documentation.
        /// </summary>
        public PoxInVariable(object inVariable)
            :   base(
                    inVariable,
                    iv => iv.localId,
                    null,
                    iv => iv.connectionPointOut)
        {
        }

        public override ILadderElement CreateElement()
        {
            return new InVariable(CreateOperand(_inner.expression, _inner.negated, _inner.edge, _inner.storage, _inner.documentation));
        }

    }
}
