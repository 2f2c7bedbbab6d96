/*
 * Schema type, element declaration and validity that a node may expose.
 */
using System.Xml.Schema;

namespace System.Qizx.Api
{
    public interface IXdmSchemaInfo
    {
        XmlSchemaDatatype DataType { get; }
        XmlSchemaElement SchemaElement { get; }
        XmlSchemaValidity Validity { get; }
    }
}
