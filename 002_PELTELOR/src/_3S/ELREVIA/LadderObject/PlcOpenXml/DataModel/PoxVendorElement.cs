using PELTELOR.ELREVIA.LadderObject.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    /// <summary>
    /// Represents a 'vendorElement' element.
    /// </summary>
    internal sealed class PoxVendorElement : PoxItemBase<bodyFBDVendorElement>
    {
        /// <summary>
        /// Initializes a new <see cref="PoxVendorElement"/> instance for the specified <see cref="bodyFBDVendorElement"/> element.
        /// </summary>
        /// <param name="vendorElement">A <see cref="bodyFBDVendorElement"/> instance representing a 'vendorElement' element.</param>
        public PoxVendorElement(object vendorElement) : base(vendorElement,
            ve => ve.localId,
            GetConnectionPointsIn,
            GetConnectionPointsOut)
        {
        }

        /// <inheritdoc />
        public override ILadderElement CreateElement()
        {
            // Vendor elements are used only to carry network titles and parallel branches, which
            // are read through the methods below.
            throw new NotSupportedException("<vendorElement> elements are not supported.");
        }

        /// <summary>
        /// Gets the contents of the title of this network if this element represents a network title, otherwise <c>null</c>.
        /// </summary>
        /// <returns>The contents of the title of this network if this element represents a network title. Otherwise, <c>null</c>.</returns>
        public string AsNetworkTitle()
        {
            // Only the first entry with this name counts; further entries are ignored.
            addDataData data = _inner.addData.FirstOrDefault(d => d.name == "http://www.3s-software.com/plcopenxml/fbdelementtype");
            // A missing entry or payload compares unequal here, so such an element is not treated
            // as a title.
            if (data?.Any?.InnerText != "networktitle")
            {
                return null;
            }

            // The title text lives in the element's alternative text.
            return _inner.alternativeText.InnerText;
        }

        /// <summary>
        /// Gets a tuple containing the IDs of the connection point and the connected elements if this element represents a parallel branch, otherwise <c>null</c>.
        /// </summary>
        /// <returns>A tuple containing the IDs of the connection point and the connected elements if this element represents a parallel branch. Otherwise, <c>null</c>.</returns>
        public Tuple<ulong, ulong[]> AsParallelBranch()
        {
            // Branch layout is stored as nested XML inside vendor additional data.
            addDataData data = _inner.addData.FirstOrDefault(d => d.name == "http://www.3s-software.com/plcopenxml/ldparallelbranch");
            // OuterXml keeps the root element, so the paths below start at ParallelBranch.
            string body = data?.Any?.OuterXml;
            if (body == null)
            {
                return null;
            }

            // Any malformed or incomplete payload yields null, the same as no branch.
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(body);
                // A missing input reference passes null to Parse, which throws and lands in the
                // catch.
                ulong branchInput = ulong.Parse(document.SelectSingleNode("ParallelBranch/BranchInput/connectionPointIn/connection/@refLocalId")?.InnerText);
                // Tree order follows document order; a bad ID in any tree discards the whole
                // branch.
                ulong[] branchTrees = document.SelectNodes("ParallelBranch/BranchTrees/Tree/connectionPointIn/connection/@refLocalId")
                    .OfType<XmlNode>()
                    .Select(node => ulong.Parse(node.InnerText))
                    .ToArray();
                return Tuple.Create(branchInput, branchTrees);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Inputs come before in-outs, so connection indexes follow that order; a missing list
        /// counts as empty.
        /// </summary>
        private static IEnumerable<connectionPointIn> GetConnectionPointsIn(bodyFBDVendorElement ve)
        {
            IEnumerable<connectionPointIn> inputVariables = ve.inputVariables?.Select(iv => iv.connectionPointIn) ?? Enumerable.Empty<connectionPointIn>();
            IEnumerable<connectionPointIn> inOutVariables = ve.inOutVariables?.Select(iov => iov.connectionPointIn) ?? Enumerable.Empty<connectionPointIn>();
            return inputVariables.Concat(inOutVariables);
        }

        /// <summary>
        /// A missing output list yields an empty sequence instead of null.
        /// </summary>
        private static IEnumerable<connectionPointOut> GetConnectionPointsOut(bodyFBDVendorElement ve)
        {
            return ve.outputVariables?.Select(ov => ov.connectionPointOut) ?? Enumerable.Empty<connectionPointOut>();
        }
    }
}
