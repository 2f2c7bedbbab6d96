/*
 * Holds the schema datatype, element declaration and validity recorded for a node; all three are
 * settable and serializable.
 */
using System.Xml.Schema;
using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    [Serializable]
    public class XdmSchemaInfo : IXdmSchemaInfo
    {
        public virtual XmlSchemaDatatype DataType { get; set; }
        public virtual XmlSchemaElement SchemaElement { get; set; }
        public virtual XmlSchemaValidity Validity { get; set; }
    }
}
