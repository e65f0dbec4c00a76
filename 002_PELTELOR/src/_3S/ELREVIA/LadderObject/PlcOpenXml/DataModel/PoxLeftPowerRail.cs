using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    /// <summary>
    /// Represents a 'leftPowerRail' element.
    /// </summary>
    internal sealed class PoxLeftPowerRail : PoxItemBase<bodyLDLeftPowerRail>
    {
        /// <summary>
        /// Initializes a new <see cref="PoxLeftPowerRail"/> instance.
        /// </summary>
        public PoxLeftPowerRail() : this(new bodyLDLeftPowerRail())
        {
        }

        /// <summary>
        /// Initializes a new <see cref="PoxLeftPowerRail"/> instance for the specified <see cref="bodyLDLeftPowerRail"/> element.
        /// </summary>
        /// <param name="leftPowerRail">A <see cref="bodyLDLeftPowerRail"/> instance representing a 'leftPowerRail' element.</param>
        public PoxLeftPowerRail(object leftPowerRail) : base(leftPowerRail,
            lpr => lpr.localId,
            null,
            lpr => lpr.connectionPointOut)
        {
        }

        /// <inheritdoc />
        public override ILadderElement CreateElement()
        {
            // The left rail is only a connection source and produces no ladder element; callers
            // must tolerate null.
            return null;
        }
    }
}
