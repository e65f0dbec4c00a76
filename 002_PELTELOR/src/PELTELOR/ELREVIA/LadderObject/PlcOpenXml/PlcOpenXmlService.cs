/*
 * Converts ladder diagrams between PLCopen XML and LadderDataModel: import goes through a
 * connection map and a sequentializer, and export goes through two visitor passes.
 */
using System.Xml;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Export;
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Import;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml
{
    [TypeGuid("{06B71C8B-0DAF-4607-A08A-4A88E619C5BF}")]
    public sealed class PlcOpenXmlService : IPlcOpenXmlService
    {
        public LadderDataModel Import(XmlElement ldXmlElement)
        {
            var poxLD = DataModel.PoxFactory.Load(ldXmlElement);
            // Fails with InvalidOperationException on duplicate local ids or on references to
            // missing ones.
            var connectionMap = new ConnectionMap(poxLD.Items);
            var importConverter = new ImportConverter(new Sequentializer(poxLD.Items, connectionMap));

            return new LadderDataModel(importConverter.EnumerateNetworks().ToArray());
        }

        public void Export(LadderDataModel dataModel, XmlWriter writer)
        {
            ExceptionUtil.VerifyNotNull(dataModel, "dataModel");
            ExceptionUtil.VerifyNotNull(writer, "writer");

            var visitServ = LadderServices.Visitor;
            var localIdVisitor = new LocalIdVisitor();
            // The first pass must finish before the export pass, because the export visitor is
            // given the local ids that this pass collected.
            visitServ.AcceptVisitor(localIdVisitor, dataModel);

            var exportVisitor = new ExportVisitor(visitServ, localIdVisitor.LocalIds, writer);
            visitServ.AcceptVisitor(exportVisitor, dataModel);
        }
    }
}
