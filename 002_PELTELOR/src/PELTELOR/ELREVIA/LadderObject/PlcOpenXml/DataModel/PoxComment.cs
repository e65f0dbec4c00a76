/*
 * Wraps a deserialized FBD comment, which has no connections, and exposes its text through
 * Content; turning it into a ladder element throws NotSupportedException.
 */
using System;

// ReSharper disable once CheckNamespace
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    internal sealed class PoxComment : PoxItemBase<bodyFBDComment>
    {
        public string Content
        {
            // Reads InnerText, so any markup inside the content element is flattened to plain
            // text.
            get { return _inner.content.InnerText;}
        }

        public PoxComment(object comment)
            : base(
                comment,
                c => c.localId,
                getConnectionPointIn: null,
                getConnectionPointOut: null)
        {
        }

        public override ILadderElement CreateElement()
        {
            throw new NotSupportedException("<comment> elements are not supported.");
        }
    }
}
