// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    /// <summary>
    /// Wraps a deserialized LD contact with one input and one output connection; CreateElement
    /// yields a Contact whose operand holds the variable, its negation, edge and storage modifiers
    /// and documentation.
    /// </summary>
    internal sealed class PoxContact : PoxItemBase<bodyLDContact>
    {
        public PoxContact(object contact)
            :   base(
                    contact,
                    c => c.localId,
                    c => c.connectionPointIn,
                    c => c.connectionPointOut)
        {
        }

        public override ILadderElement CreateElement()
        {
            return new Contact(CreateOperand(_inner.variable, _inner.negated, _inner.edge, _inner.storage, _inner.documentation));
        }
    }
}
