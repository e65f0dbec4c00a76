using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    /// <summary>
    /// Represents a 'return' element.
    /// </summary>
    internal sealed class PoxReturn : PoxItemBase<bodyFBDReturn>
    {
        /// <summary>
        /// Initializes a new <see cref="PoxReturn"/> instance for the specified <see cref="bodyFBDReturn"/> element.
        /// </summary>
        /// <param name="ret">A <see cref="bodyFBDReturn"/> instance representing a 'return' element.</param>
        public PoxReturn(object ret) : base(ret,
            r => r.localId,
            r => r.connectionPointIn,
            null)
        {
        }

        /// <inheritdoc />
        public override ILadderElement CreateElement()
        {
            // Negation comes from vendor additional data under the given name, not from a standard
            // attribute.
            bool negation = HasNegation(_inner.addData, "return_negation");

            // Fully qualified so it is not confused with a keyword or another type named Return.
            return new PELTELOR.ELREVIA.LadderObject.Return(negation);
        }
    }
}
