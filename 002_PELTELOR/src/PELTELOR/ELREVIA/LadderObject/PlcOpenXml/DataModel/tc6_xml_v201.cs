// Hand-written subset of the classes that xsd.exe generates from the PLCopen TC6 XML schema
// v2.01 (tc6_xml_v201.xsd, namespace http://www.plcopen.org/xml/tc6_0200). Only the types and
// members read by the PlcOpenXml import (Pox*.cs) and needed by the other DataModel files are
// present; unmapped content such as position or width/height is skipped by XmlSerializer.
// Enums live in Enums.cs.
namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class connectionPointIn
    {
        private object[] itemsField;

        [System.Xml.Serialization.XmlElement("connection", typeof(connection))]
        [System.Xml.Serialization.XmlElement("expression", typeof(string))]
        public object[] Items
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
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class connection
    {
        private ulong refLocalIdField;

        private string formalParameterField;

        [System.Xml.Serialization.XmlAttribute]
        public ulong refLocalId
        {
            get
            {
                return refLocalIdField;
            }
            set
            {
                refLocalIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string formalParameter
        {
            get
            {
                return formalParameterField;
            }
            set
            {
                formalParameterField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class connectionPointOut
    {
        private string expressionField;

        public string expression
        {
            get
            {
                return expressionField;
            }
            set
            {
                expressionField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class addDataData
    {
        private System.Xml.XmlElement anyField;

        private string nameField;

        private addDataDataHandleUnknown handleUnknownField;

        [System.Xml.Serialization.XmlAnyElement]
        public System.Xml.XmlElement Any
        {
            get
            {
                return anyField;
            }
            set
            {
                anyField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute(DataType = "anyURI")]
        public string name
        {
            get
            {
                return nameField;
            }
            set
            {
                nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public addDataDataHandleUnknown handleUnknown
        {
            get
            {
                return handleUnknownField;
            }
            set
            {
                handleUnknownField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyLD
    {
        private object[] itemsField;

        [System.Xml.Serialization.XmlElement("actionBlock", typeof(bodyFBDActionBlock))]
        [System.Xml.Serialization.XmlElement("block", typeof(bodyFBDBlock))]
        [System.Xml.Serialization.XmlElement("coil", typeof(bodyLDCoil))]
        [System.Xml.Serialization.XmlElement("comment", typeof(bodyFBDComment))]
        [System.Xml.Serialization.XmlElement("connector", typeof(bodyFBDConnector))]
        [System.Xml.Serialization.XmlElement("contact", typeof(bodyLDContact))]
        [System.Xml.Serialization.XmlElement("continuation", typeof(bodyFBDContinuation))]
        [System.Xml.Serialization.XmlElement("error", typeof(bodyFBDError))]
        [System.Xml.Serialization.XmlElement("inOutVariable", typeof(bodyFBDInOutVariable))]
        [System.Xml.Serialization.XmlElement("inVariable", typeof(bodyFBDInVariable))]
        [System.Xml.Serialization.XmlElement("jump", typeof(bodyFBDJump))]
        [System.Xml.Serialization.XmlElement("label", typeof(bodyFBDLabel))]
        [System.Xml.Serialization.XmlElement("leftPowerRail", typeof(bodyLDLeftPowerRail))]
        [System.Xml.Serialization.XmlElement("outVariable", typeof(bodyFBDOutVariable))]
        [System.Xml.Serialization.XmlElement("return", typeof(bodyFBDReturn))]
        [System.Xml.Serialization.XmlElement("rightPowerRail", typeof(bodyLDRightPowerRail))]
        [System.Xml.Serialization.XmlElement("vendorElement", typeof(bodyFBDVendorElement))]
        public object[] Items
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
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyLDLeftPowerRail
    {
        private bodyLDLeftPowerRailConnectionPointOut[] connectionPointOutField;

        private ulong localIdField;

        [System.Xml.Serialization.XmlElement("connectionPointOut")]
        public bodyLDLeftPowerRailConnectionPointOut[] connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyLDLeftPowerRailConnectionPointOut : connectionPointOut
    {
        private string formalParameterField;

        [System.Xml.Serialization.XmlAttribute]
        public string formalParameter
        {
            get
            {
                return formalParameterField;
            }
            set
            {
                formalParameterField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyLDRightPowerRail
    {
        private connectionPointIn[] connectionPointInField;

        private ulong localIdField;

        [System.Xml.Serialization.XmlElement("connectionPointIn")]
        public connectionPointIn[] connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyLDCoil
    {
        private connectionPointIn connectionPointInField;

        private connectionPointOut connectionPointOutField;

        private string variableField;

        private System.Xml.XmlElement documentationField;

        private ulong localIdField;

        private bool negatedField;

        private edgeModifierType edgeField;

        private storageModifierType storageField;

        public bodyLDCoil()
        {
            negatedField = false;
            edgeField = edgeModifierType.none;
            storageField = storageModifierType.none;
        }

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        public connectionPointOut connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
            }
        }

        public string variable
        {
            get
            {
                return variableField;
            }
            set
            {
                variableField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(edgeModifierType.none)]
        public edgeModifierType edge
        {
            get
            {
                return edgeField;
            }
            set
            {
                edgeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(storageModifierType.none)]
        public storageModifierType storage
        {
            get
            {
                return storageField;
            }
            set
            {
                storageField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyLDContact
    {
        private connectionPointIn connectionPointInField;

        private connectionPointOut connectionPointOutField;

        private string variableField;

        private System.Xml.XmlElement documentationField;

        private ulong localIdField;

        private bool negatedField;

        private edgeModifierType edgeField;

        private storageModifierType storageField;

        public bodyLDContact()
        {
            negatedField = false;
            edgeField = edgeModifierType.none;
            storageField = storageModifierType.none;
        }

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        public connectionPointOut connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
            }
        }

        public string variable
        {
            get
            {
                return variableField;
            }
            set
            {
                variableField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(edgeModifierType.none)]
        public edgeModifierType edge
        {
            get
            {
                return edgeField;
            }
            set
            {
                edgeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(storageModifierType.none)]
        public storageModifierType storage
        {
            get
            {
                return storageField;
            }
            set
            {
                storageField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDBlock
    {
        private bodyFBDBlockVariable[] inputVariablesField;

        private bodyFBDBlockVariable1[] inOutVariablesField;

        private bodyFBDBlockVariable2[] outputVariablesField;

        private addDataData[] addDataField;

        private System.Xml.XmlElement documentationField;

        private ulong localIdField;

        private string typeNameField;

        private string instanceNameField;

        [System.Xml.Serialization.XmlArrayItem("variable", IsNullable = false)]
        public bodyFBDBlockVariable[] inputVariables
        {
            get
            {
                return inputVariablesField;
            }
            set
            {
                inputVariablesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItem("variable", IsNullable = false)]
        public bodyFBDBlockVariable1[] inOutVariables
        {
            get
            {
                return inOutVariablesField;
            }
            set
            {
                inOutVariablesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItem("variable", IsNullable = false)]
        public bodyFBDBlockVariable2[] outputVariables
        {
            get
            {
                return outputVariablesField;
            }
            set
            {
                outputVariablesField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string typeName
        {
            get
            {
                return typeNameField;
            }
            set
            {
                typeNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string instanceName
        {
            get
            {
                return instanceNameField;
            }
            set
            {
                instanceNameField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDBlockVariable
    {
        private connectionPointIn connectionPointInField;

        private System.Xml.XmlElement documentationField;

        private string formalParameterField;

        private bool negatedField;

        private edgeModifierType edgeField;

        private storageModifierType storageField;

        public bodyFBDBlockVariable()
        {
            negatedField = false;
            edgeField = edgeModifierType.none;
            storageField = storageModifierType.none;
        }

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public string formalParameter
        {
            get
            {
                return formalParameterField;
            }
            set
            {
                formalParameterField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(edgeModifierType.none)]
        public edgeModifierType edge
        {
            get
            {
                return edgeField;
            }
            set
            {
                edgeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(storageModifierType.none)]
        public storageModifierType storage
        {
            get
            {
                return storageField;
            }
            set
            {
                storageField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDBlockVariable1
    {
        private connectionPointIn connectionPointInField;

        private connectionPointOut connectionPointOutField;

        private System.Xml.XmlElement documentationField;

        private string formalParameterField;

        private bool negatedField;

        private edgeModifierType edgeField;

        private storageModifierType storageField;

        public bodyFBDBlockVariable1()
        {
            negatedField = false;
            edgeField = edgeModifierType.none;
            storageField = storageModifierType.none;
        }

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        public connectionPointOut connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public string formalParameter
        {
            get
            {
                return formalParameterField;
            }
            set
            {
                formalParameterField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(edgeModifierType.none)]
        public edgeModifierType edge
        {
            get
            {
                return edgeField;
            }
            set
            {
                edgeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(storageModifierType.none)]
        public storageModifierType storage
        {
            get
            {
                return storageField;
            }
            set
            {
                storageField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDBlockVariable2
    {
        private connectionPointOut connectionPointOutField;

        private System.Xml.XmlElement documentationField;

        private string formalParameterField;

        private bool negatedField;

        private edgeModifierType edgeField;

        private storageModifierType storageField;

        public bodyFBDBlockVariable2()
        {
            negatedField = false;
            edgeField = edgeModifierType.none;
            storageField = storageModifierType.none;
        }

        public connectionPointOut connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public string formalParameter
        {
            get
            {
                return formalParameterField;
            }
            set
            {
                formalParameterField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(edgeModifierType.none)]
        public edgeModifierType edge
        {
            get
            {
                return edgeField;
            }
            set
            {
                edgeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(storageModifierType.none)]
        public storageModifierType storage
        {
            get
            {
                return storageField;
            }
            set
            {
                storageField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDInVariable
    {
        private connectionPointOut connectionPointOutField;

        private string expressionField;

        private System.Xml.XmlElement documentationField;

        private ulong localIdField;

        private bool negatedField;

        private edgeModifierType edgeField;

        private storageModifierType storageField;

        public bodyFBDInVariable()
        {
            negatedField = false;
            edgeField = edgeModifierType.none;
            storageField = storageModifierType.none;
        }

        public connectionPointOut connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
            }
        }

        public string expression
        {
            get
            {
                return expressionField;
            }
            set
            {
                expressionField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(edgeModifierType.none)]
        public edgeModifierType edge
        {
            get
            {
                return edgeField;
            }
            set
            {
                edgeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(storageModifierType.none)]
        public storageModifierType storage
        {
            get
            {
                return storageField;
            }
            set
            {
                storageField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDOutVariable
    {
        private connectionPointIn connectionPointInField;

        private string expressionField;

        private System.Xml.XmlElement documentationField;

        private ulong localIdField;

        private bool negatedField;

        private edgeModifierType edgeField;

        private storageModifierType storageField;

        public bodyFBDOutVariable()
        {
            negatedField = false;
            edgeField = edgeModifierType.none;
            storageField = storageModifierType.none;
        }

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        public string expression
        {
            get
            {
                return expressionField;
            }
            set
            {
                expressionField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(edgeModifierType.none)]
        public edgeModifierType edge
        {
            get
            {
                return edgeField;
            }
            set
            {
                edgeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(storageModifierType.none)]
        public storageModifierType storage
        {
            get
            {
                return storageField;
            }
            set
            {
                storageField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDInOutVariable
    {
        private connectionPointIn connectionPointInField;

        private connectionPointOut connectionPointOutField;

        private string expressionField;

        private System.Xml.XmlElement documentationField;

        private ulong localIdField;

        private bool negatedInField;

        private edgeModifierType edgeInField;

        private storageModifierType storageInField;

        private bool negatedOutField;

        private edgeModifierType edgeOutField;

        private storageModifierType storageOutField;

        public bodyFBDInOutVariable()
        {
            negatedInField = false;
            edgeInField = edgeModifierType.none;
            storageInField = storageModifierType.none;
            negatedOutField = false;
            edgeOutField = edgeModifierType.none;
            storageOutField = storageModifierType.none;
        }

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        public connectionPointOut connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
            }
        }

        public string expression
        {
            get
            {
                return expressionField;
            }
            set
            {
                expressionField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(false)]
        public bool negatedIn
        {
            get
            {
                return negatedInField;
            }
            set
            {
                negatedInField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(edgeModifierType.none)]
        public edgeModifierType edgeIn
        {
            get
            {
                return edgeInField;
            }
            set
            {
                edgeInField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(storageModifierType.none)]
        public storageModifierType storageIn
        {
            get
            {
                return storageInField;
            }
            set
            {
                storageInField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(false)]
        public bool negatedOut
        {
            get
            {
                return negatedOutField;
            }
            set
            {
                negatedOutField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(edgeModifierType.none)]
        public edgeModifierType edgeOut
        {
            get
            {
                return edgeOutField;
            }
            set
            {
                edgeOutField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(storageModifierType.none)]
        public storageModifierType storageOut
        {
            get
            {
                return storageOutField;
            }
            set
            {
                storageOutField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDLabel
    {
        private ulong localIdField;

        private string labelField;

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string label
        {
            get
            {
                return labelField;
            }
            set
            {
                labelField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDJump
    {
        private connectionPointIn connectionPointInField;

        private addDataData[] addDataField;

        private ulong localIdField;

        private string labelField;

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string label
        {
            get
            {
                return labelField;
            }
            set
            {
                labelField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDReturn
    {
        private connectionPointIn connectionPointInField;

        private addDataData[] addDataField;

        private ulong localIdField;

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDComment
    {
        private System.Xml.XmlElement contentField;

        private ulong localIdField;

        public System.Xml.XmlElement content
        {
            get
            {
                return contentField;
            }
            set
            {
                contentField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDError
    {
        private ulong localIdField;

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDConnector
    {
        private connectionPointIn connectionPointInField;

        private ulong localIdField;

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDContinuation
    {
        private connectionPointOut connectionPointOutField;

        private ulong localIdField;

        public connectionPointOut connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDActionBlock
    {
        private connectionPointIn connectionPointInField;

        private ulong localIdField;

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDVendorElement
    {
        private System.Xml.XmlElement alternativeTextField;

        private bodyFBDVendorElementVariable[] inputVariablesField;

        private bodyFBDVendorElementVariable1[] inOutVariablesField;

        private bodyFBDVendorElementVariable2[] outputVariablesField;

        private addDataData[] addDataField;

        private ulong localIdField;

        public System.Xml.XmlElement alternativeText
        {
            get
            {
                return alternativeTextField;
            }
            set
            {
                alternativeTextField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItem("variable", IsNullable = false)]
        public bodyFBDVendorElementVariable[] inputVariables
        {
            get
            {
                return inputVariablesField;
            }
            set
            {
                inputVariablesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItem("variable", IsNullable = false)]
        public bodyFBDVendorElementVariable1[] inOutVariables
        {
            get
            {
                return inOutVariablesField;
            }
            set
            {
                inOutVariablesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItem("variable", IsNullable = false)]
        public bodyFBDVendorElementVariable2[] outputVariables
        {
            get
            {
                return outputVariablesField;
            }
            set
            {
                outputVariablesField = value;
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

        [System.Xml.Serialization.XmlAttribute]
        public ulong localId
        {
            get
            {
                return localIdField;
            }
            set
            {
                localIdField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDVendorElementVariable
    {
        private connectionPointIn connectionPointInField;

        private string formalParameterField;

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string formalParameter
        {
            get
            {
                return formalParameterField;
            }
            set
            {
                formalParameterField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDVendorElementVariable1
    {
        private connectionPointIn connectionPointInField;

        private connectionPointOut connectionPointOutField;

        private string formalParameterField;

        public connectionPointIn connectionPointIn
        {
            get
            {
                return connectionPointInField;
            }
            set
            {
                connectionPointInField = value;
            }
        }

        public connectionPointOut connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string formalParameter
        {
            get
            {
                return formalParameterField;
            }
            set
            {
                formalParameterField = value;
            }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodyFBDVendorElementVariable2
    {
        private connectionPointOut connectionPointOutField;

        private string formalParameterField;

        public connectionPointOut connectionPointOut
        {
            get
            {
                return connectionPointOutField;
            }
            set
            {
                connectionPointOutField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string formalParameter
        {
            get
            {
                return formalParameterField;
            }
            set
            {
                formalParameterField = value;
            }
        }
    }

    /// <summary>
    /// Placeholder: only the type is needed; the schema content is not mapped.
    /// </summary>
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class dataType
    {
    }

    /// <summary>
    /// Placeholder: only the type is needed; the schema content is not mapped.
    /// </summary>
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class varList
    {
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class projectTypesPouInterfaceExternalVars : varList
    {
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class projectTypesPouInterfaceGlobalVars : varList
    {
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class projectTypesPouInterfaceInOutVars : varList
    {
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class projectTypesPouInterfaceInputVars : varList
    {
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class projectTypesPouInterfaceLocalVars : varList
    {
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class projectTypesPouInterfaceOutputVars : varList
    {
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class projectTypesPouInterfaceTempVars : varList
    {
    }

    /// <summary>
    /// Placeholder: only the type is needed; the schema content is not mapped.
    /// </summary>
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodySFCTransitionConditionInline
    {
    }

    /// <summary>
    /// Placeholder: only the type is needed; the schema content is not mapped.
    /// </summary>
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class bodySFCTransitionConditionReference
    {
    }

    /// <summary>
    /// Placeholder: only the type is needed; the schema content is not mapped.
    /// </summary>
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.plcopen.org/xml/tc6_0200")]
    public class pouInstance
    {
    }
}
