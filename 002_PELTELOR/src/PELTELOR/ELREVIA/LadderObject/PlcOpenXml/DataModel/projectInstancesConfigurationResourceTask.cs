namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class projectInstancesConfigurationResourceTask
    {
        private pouInstance[] pouInstanceField;

        private addDataData[] addDataField;

        private System.Xml.XmlElement documentationField;

        private string nameField;

        private string singleField;

        private string intervalField;

        private string priorityField;

        private string globalIdField;

        [System.Xml.Serialization.XmlElementAttribute("pouInstance")]
        public pouInstance[] pouInstance
        {
            get
            {
                return this.pouInstanceField;
            }
            set
            {
                this.pouInstanceField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("data", IsNullable = false)]
        public addDataData[] addData
        {
            get
            {
                return this.addDataField;
            }
            set
            {
                this.addDataField = value;
            }
        }

        public System.Xml.XmlElement documentation
        {
            get
            {
                return this.documentationField;
            }
            set
            {
                this.documentationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string single
        {
            get
            {
                return this.singleField;
            }
            set
            {
                this.singleField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string interval
        {
            get
            {
                return this.intervalField;
            }
            set
            {
                this.intervalField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string priority
        {
            get
            {
                return this.priorityField;
            }
            set
            {
                this.priorityField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "ID")]
        public string globalId
        {
            get
            {
                return this.globalIdField;
            }
            set
            {
                this.globalIdField = value;
            }
        }
    }
}
