using PELTELOR.ELREVIA.LadderObject.Util;
using System;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    /// <summary>
    /// Represents a 'label' element.
    /// </summary>
    internal sealed class PoxLabel : PoxItemBase<bodyFBDLabel>
    {
        /// <summary>
        /// Initializes a new <see cref="PoxLabel"/> instance for the specified <see cref="bodyFBDLabel"/> element.
        /// </summary>
        /// <param name="label">A <see cref="bodyFBDLabel"/> instance representing a 'label' element.</param>
        public PoxLabel(object label) : base(label,
            l => l.localId,
            getConnectionPointIn: null,
            getConnectionPointOut: null)
        {
        }

        /// <summary>
        /// Gets the name of the label represented by this instance.
        /// </summary>
        public string Name
        {
            // Read by callers that resolve jump targets, since a label itself cannot become a
            // ladder element.
            get
            {
                return _inner.label;
            }
        }

        /// <inheritdoc />
        public override ILadderElement CreateElement()
        {
            // Labels are kept only for their name; turning one into a ladder element always fails,
            // so callers must filter them out first.
            throw new NotSupportedException("<label> elements are not supported.");
        }
    }
}
