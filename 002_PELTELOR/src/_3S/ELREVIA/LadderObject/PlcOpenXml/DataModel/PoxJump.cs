using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    /// <summary>
    /// Represents a 'jump' element.
    /// </summary>
    internal sealed class PoxJump : PoxItemBase<bodyFBDJump>
    {
        /// <summary>
        /// Initializes a new <see cref="PoxJump"/> instance for the specified <see cref="bodyFBDJump"/> element.
        /// </summary>
        /// <param name="jump">A <see cref="bodyFBDJump"/> instance representing a 'jump' element.</param>
        public PoxJump(object jump) : base(jump,
            j => j.localId,
            j => j.connectionPointIn,
            null)
        {
        }

        /// <inheritdoc />
        public override ILadderElement CreateElement()
        {
            // The label names the jump target; a negation is read from vendor additional data
            // rather than from a standard attribute.
            string label = _inner.label;
            bool negation = HasNegation(_inner.addData, "jump_negation");

            // Only the label and negation flag carry over; the element's position and connections
            // are not passed to the jump.
            return new Jump(label, negation);
        }
    }
}
