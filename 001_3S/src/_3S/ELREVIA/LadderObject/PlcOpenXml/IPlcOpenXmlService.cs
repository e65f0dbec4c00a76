/*
 * Moves a LadderDataModel to and from XML: Import reads an element, Export writes to a given
 * XmlWriter.
 */
using PELTELOR.ElreVia.Core.Components;
using System.Xml;
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml
{
    [ReleasedInterface]
    public interface IPlcOpenXmlService
    {
        LadderDataModel Import(XmlElement ldXmlElement);

        void Export(LadderDataModel dataModel, XmlWriter writer);
    }
}
