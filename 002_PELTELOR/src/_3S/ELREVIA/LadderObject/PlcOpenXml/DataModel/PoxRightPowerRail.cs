using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    /// <summary>
    /// Represents a 'rightPowerRail' element.
    /// </summary>
    internal sealed class PoxRightPowerRail : PoxItemBase<bodyLDRightPowerRail>
    {
        /// <summary>
        /// Initializes a new <see cref="PoxRightPowerRail"/> instance for the specified <see cref="bodyLDRightPowerRail"/> element.
        /// </summary>
        /// <param name="rightPowerRail">A <see cref="bodyLDRightPowerRail"/> instance representing an 'rightPowerRail' element.</param>
        public PoxRightPowerRail(object rightPowerRail) : base(rightPowerRail,
            rpr => rpr.localId,
            rpr => rpr.connectionPointIn,
            null)
        {
        }

        /// <inheritdoc />
        public override ILadderElement CreateElement()
        {
            // Like the left rail, the right rail ends paths and yields no ladder element; callers
            // must tolerate null.
            return null;
        }
    }
}
