namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class projectTypesPouInterface
    {
        private dataType returnTypeField;

        private varList[] itemsField;

        private addDataData[] addDataField;

        private System.Xml.XmlElement documentationField;

        public dataType returnType
        {
            get
            {
                return returnTypeField;
            }
            set
            {
                returnTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElement("accessVars", typeof(varList))]
        [System.Xml.Serialization.XmlElement("externalVars", typeof(projectTypesPouInterfaceExternalVars))]
        [System.Xml.Serialization.XmlElement("globalVars", typeof(projectTypesPouInterfaceGlobalVars))]
        [System.Xml.Serialization.XmlElement("inOutVars", typeof(projectTypesPouInterfaceInOutVars))]
        [System.Xml.Serialization.XmlElement("inputVars", typeof(projectTypesPouInterfaceInputVars))]
        [System.Xml.Serialization.XmlElement("localVars", typeof(projectTypesPouInterfaceLocalVars))]
        [System.Xml.Serialization.XmlElement("outputVars", typeof(projectTypesPouInterfaceOutputVars))]
        [System.Xml.Serialization.XmlElement("tempVars", typeof(projectTypesPouInterfaceTempVars))]
        public varList[] Items
        {
            get
            {
                return itemsField;
            }
            set
            {
                itemsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItem("data", IsNullable = false)]
        public addDataData[] addData
        {
            get
            {
                return addDataField;
            }
            set
            {
                addDataField = value;
            }
        }

        public System.Xml.XmlElement documentation
        {
            get
            {
                return documentationField;
            }
            set
            {
                documentationField = value;
            }
        }
    }
}
