/*
 * The document node of an Xdm tree and the factory for its nodes. It keeps a name table and a
 * cache of XdmName objects so equal names in one document share one object, a list of xml:id
 * attributes for id lookups, and a schema set built on the same name table. Content is built
 * through CorePushBuilder: Load turns XmlReader events into put* calls, and ImportNode copies a
 * node by replaying it with putNodeCopy.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>Document node: owns the names, the xml:id registry and the schemas of its tree.</summary>
    public class XdmDocument : XdmElement
    {
        private readonly XmlNameTable nameTable = new NameTable();
        private readonly Dictionary<string, XdmName> names = new Dictionary<string, XdmName>();
        private readonly List<XdmAttribute> idAttributes = new List<XdmAttribute>();
        private readonly XmlSchemaSet schemas;

        public XdmDocument() : this(null) { }

        public XdmDocument(string baseURI) : base(new CoreDataModel(baseURI), null)
        {
            schemas = new XmlSchemaSet(nameTable);
        }

        public override XdmNodeType NodeType { get { return XdmNodeType.Document; } }
        public override string NodeKind { get { return "document"; } }
        public override bool IsElement { get { return false; } }
        public override QName NodeName { get { return null; } }
        public override string LocalName { get { return "#document"; } }
        public override string Name { get { return "#document"; } }
        public override string NamespaceURI { get { return string.Empty; } }
        public override string Prefix
        {
            get { return string.Empty; }
            set { throw new InvalidOperationException("a document has no prefix"); }
        }
        /// <summary>
        /// A new XdmSchemaInfo is made on each read.
        /// </summary>
        public override IXdmSchemaInfo SchemaInfo { get { return new XdmSchemaInfo(); } }
        public override XmlSchemaSet Schemas { get { return schemas; } }
        public XmlNameTable NameTable { get { return nameTable; } }

        public override void WriteTo(XmlWriter w)
        {
            // Only the content is written; the document adds no markup of its own.
            WriteContentTo(w);
        }

        public virtual XdmName AddXmlName(string prefix, string localName, string namespaceURI, IXdmSchemaInfo schemaInfo)
        {
            // A name with schema info is never cached: each call makes a new XdmName, so an Update
            // on it reaches no other node.
            if (schemaInfo != null)
                return new XdmName(this, prefix, localName, namespaceURI, schemaInfo);
            string key = prefix + "\u0001" + localName + "\u0001" + namespaceURI;
            XdmName name;
            if (!names.TryGetValue(key, out name))
                names[key] = name = new XdmName(this, prefix, nameTable.Add(localName), namespaceURI, null);
            return name;
        }

        public virtual XdmName AddXmlName(string qualifiedName, string namespaceURI, IXdmSchemaInfo schemaInfo)
        {
            // Split at the first colon: "x:y" gives prefix "x" and local name "y"; without a colon
            // the prefix is empty.
            int colon = qualifiedName.IndexOf(':');
            return colon < 0 ? AddXmlName(string.Empty, qualifiedName, namespaceURI, schemaInfo)
                : AddXmlName(qualifiedName.Substring(0, colon), qualifiedName.Substring(colon + 1), namespaceURI, schemaInfo);
        }

        public virtual XdmElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            return new XdmElement(prefix, localName, namespaceURI, this);
        }

        public virtual XdmAttribute CreateAttribute(string prefix, string localName, string namespaceURI)
        {
            return new XdmAttribute(AddXmlName(prefix, localName, namespaceURI, null), string.Empty, this);
        }

        public virtual XdmNode CreateTextNode(string text)
        {
            return new XdmText(text, this);
        }

        /// <summary>Copies a node of any tree into a parentless node owned by this document.</summary>
        public virtual XdmNode ImportNode(XdmNode node)
        {
            // A document start on a builder bound to this document would make this document the
            // target, so document nodes are refused.
            if (node.NodeType == XdmNodeType.Document)
                throw new InvalidOperationException("cannot import a document node");
            // No document start is sent, so harvest returns the single copied node; mode 0 also
            // copies namespace nodes.
            CorePushBuilder builder = new CorePushBuilder(this);
            builder.putNodeCopy(node, 0);
            return (XdmNode) builder.harvest();
        }

        /// <summary>Registers an xml:id attribute (its element is resolved at lookup time).</summary>
        public virtual void AddIdAttribute(XdmAttribute attr)
        {
            idAttributes.Add(attr);
        }

        /// <summary>Elements of this document carrying xml:id = id, in document order.</summary>
        public override BasicNode[] GetIdMatchingNodes(string id, bool idref)
        {
            List<BasicNode> found = new List<BasicNode>();
            foreach (XdmAttribute a in idAttributes)
            {
                // Registration does not fix the owner; the attribute's parent is read at lookup
                // time.
                XdmElement owner = a._parent;
                // An entry counts only if its element is still in this tree, that element's xml:id
                // is still this same attribute, and the trimmed value equals id; Contains drops
                // elements registered twice.
                if (owner != null && owner.Top == this && owner.GetAttributeNode(XdmAttribute.id) == a
                    && a.StringValue.Trim() == id && !found.Contains(owner))
                    found.Add(owner);
            }
            // Sorted into document order, which registration order need not follow.
            found.Sort((x, y) => x.DocumentOrderCompareTo(y));
            return found.ToArray();
        }

        /// <summary>Builds the content of this document from a reader (read to its end).</summary>
        public virtual void Load(XmlReader reader)
        {
            // The reader's base URI replaces the document's only when it is non-empty.
            if (!string.IsNullOrEmpty(reader.BaseURI))
                DataModel._baseURI = reader.BaseURI;
            CorePushBuilder b = new CorePushBuilder(this);
            b.putDocumentStart();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        QName name = XQName.Get(reader.NamespaceURI, reader.LocalName, reader.Prefix);
                        // IsEmptyElement is read while the reader is still on the element; an
                        // empty element has no EndElement event, so its end is sent here.
                        bool empty = reader.IsEmptyElement;
                        b.putElementStart(name);
                        if (reader.MoveToFirstAttribute())
                        {
                            do
                            {
                                // Attributes in the xmlns namespace become namespace nodes:
                                // xmlns:p="u" gives prefix p, xmlns="u" the empty prefix.
                                if (reader.NamespaceURI == Util.NamespaceContext.XMLNS)
                                    b.putNamespace(reader.Prefix == "xmlns" ? reader.LocalName : string.Empty, reader.Value);
                                else
                                    b.putAttribute(XQName.Get(reader.NamespaceURI, reader.LocalName, reader.Prefix), reader.Value);
                            } while (reader.MoveToNextAttribute());
                            // The reader is moved back to the element so the next Read continues
                            // after it.
                            reader.MoveToElement();
                        }
                        if (empty)
                            b.putElementEnd(name);
                        break;
                    case XmlNodeType.EndElement:
                        // The builder does not check end names, so null is passed.
                        b.putElementEnd(null);
                        break;
                    case XmlNodeType.Text:
                    // CDATA and whitespace become text and merge with neighbouring text in
                    // putText; reader node types not listed are skipped.
                    case XmlNodeType.CDATA:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        b.putText(reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        b.putComment(reader.Value);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        b.putProcessingInstruction(reader.Name, reader.Value);
                        break;
                }
            }
            b.putDocumentEnd();
        }
    }
}
