/*
 * One name registered in a document: prefix, local name and namespace, with null prefix and
 * namespace turned into empty strings, plus the interned IQName and optional schema type, element
 * and validity. The IQName is keyed without the prefix, so names that differ only in prefix share
 * one InternalQName.
 */
using System.Xml.Schema;
using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>A name registered in an XdmDocument (prefix, local name, namespace) with its schema info.</summary>
    [Serializable]
    public class XdmName : IXdmSchemaInfo
    {
        private readonly string prefix, localName, namespaceURI;
        private readonly XdmDocument doc;
        private readonly IQName qname;
        private XmlSchemaDatatype dataType;
        private XmlSchemaElement schemaElement;
        private XmlSchemaValidity validity = XmlSchemaValidity.NotKnown;

        internal XdmName(XdmDocument doc, string prefix, string localName, string namespaceURI, IXdmSchemaInfo info)
        {
            this.doc = doc;
            this.prefix = prefix ?? string.Empty;
            this.localName = localName;
            this.namespaceURI = namespaceURI ?? string.Empty;
            qname = IQName.GetQName(this.namespaceURI, localName);
            // Without info the schema fields stay null and validity NotKnown until Update is
            // called.
            if (info != null)
                Update(info);
        }

        public void Update(IXdmSchemaInfo info)
        {
            dataType = info.DataType;
            schemaElement = info.SchemaElement;
            validity = info.Validity;
        }

        public IQName InternalQName { get { return qname; } }
        public XdmDocument OwnerDocument { get { return doc; } }
        public string LocalName { get { return localName; } }
        public string NamespaceURI { get { return namespaceURI; } }
        public string Prefix { get { return prefix; } }
        /// <summary>
        /// "p:a" with a prefix, "a" without.
        /// </summary>
        public string Name { get { return prefix.Length == 0 ? localName : prefix + ":" + localName; } }
        public XmlSchemaDatatype DataType { get { return dataType; } }
        public XmlSchemaElement SchemaElement { get { return schemaElement; } }
        public XmlSchemaValidity Validity { get { return validity; } }
    }
}
