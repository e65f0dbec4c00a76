namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodySFCTransitionCondition
    {
        private object itemField;

        private bool negatedField;

        public bodySFCTransitionCondition()
        {
            negatedField = false;
        }

        [System.Xml.Serialization.XmlElement("connectionPointIn", typeof(connectionPointIn))]
        [System.Xml.Serialization.XmlElement("inline", typeof(bodySFCTransitionConditionInline))]
        [System.Xml.Serialization.XmlElement("reference", typeof(bodySFCTransitionConditionReference))]
        public object Item
        {
            get
            {
                return itemField;
            }
            set
            {
                itemField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(false)]
        public bool negated
        {
            get
            {
                return negatedField;
            }
            set
            {
                negatedField = value;
            }
        }
    }
}
