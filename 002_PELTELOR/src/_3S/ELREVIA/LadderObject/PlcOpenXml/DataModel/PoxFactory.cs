using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    /// <summary>
    /// Provides <see cref="PoxLD"/> instances loaded from several sources.
    /// </summary>
    internal static class PoxFactory
    {
        /// <summary>
        /// The serializer matches elements only in this namespace; Load rewrites an element in another one into it.
        /// </summary>
        private const string TC6Namespace = "http://www.plcopen.org/xml/tc6_0200";

        /// <summary>
        /// Built once and reused, because each XmlSerializer construction generates code.
        /// </summary>
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(bodyLD), null, null,
            new XmlRootAttribute { ElementName = "LD", Namespace = TC6Namespace }, TC6Namespace);

        /// <summary>
        /// Loads a <see cref="PoxLD"/> instance from the contents of the specified <see cref="XmlElement"/> instance.
        /// </summary>
        /// <param name="element">The <see cref="XmlElement"/> instance to get the contents from.</param>
        /// <returns>The <see cref="PoxLD"/> instance loaded from the contents of the specified <see cref="XmlElement"/> instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element" /> is <c>null</c>.</exception>
        /// <exception cref="XmlException"><paramref name="element"/> does not represent an 'LD' element.</exception>
        public static PoxLD Load(XmlElement element)
        {
            ExceptionUtil.VerifyNotNull(element, nameof(element));

            // Rewrite the element's namespace to the one the serializer recognises.
            string localizedXml = string.IsNullOrEmpty(element.NamespaceURI)
                ? element.OuterXml
                : element.OuterXml.Replace(element.NamespaceURI, TC6Namespace);
            using (StringReader reader = new StringReader(localizedXml))
            {
                // A root that does not match throws InvalidOperationException from the serializer
                // before the type check.
                object deserializedLD = s_serializer.Deserialize(reader);
                bodyLD ld = deserializedLD as bodyLD;
                if (ld == null)
                {
                    throw new XmlException("<LD> element expected.");
                }

                // Item wrapping can still throw XmlException for unsupported element types.
                return new PoxLD(ld);
            }
        }
    }
}
