using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Qizx.Xdm;

namespace System.Qizx.Api
{
    /// <summary>XmlNode-style base of every data-model node; defaults work through NodeName and the BasicNode tree.</summary>
    [Serializable]
    public abstract class Node
    {
        public abstract XdmNodeType NodeType { get; }
        public abstract QName NodeName { get; }
        public abstract string StringValue { get; }
        public abstract string ValueAsString { get; }
        public abstract bool ValueAsBoolean { get; }
        public abstract long ValueAsInteger { get; }
        public abstract decimal ValueAsDecimal { get; }
        public abstract double ValueAsDouble { get; }
        public abstract float ValueAsFloat { get; }
        public abstract QName ValueAsQName { get; }
        public abstract int DocumentOrderCompareTo(Node other);

        public virtual string LocalName { get { QName n = NodeName; return n == null ? string.Empty : n.Name; } }
        public virtual string NamespaceURI { get { QName n = NodeName; return n == null ? string.Empty : n.Namespace; } }
        public virtual string Prefix
        {
            get { QName n = NodeName; return n == null ? string.Empty : n.Prefix; }
            set { throw new InvalidOperationException("cannot set the prefix of a " + NodeType + " node"); }
        }
        public virtual string Name { get { string p = Prefix; return string.IsNullOrEmpty(p) ? LocalName : p + ":" + LocalName; } }

        public virtual Node ParentNode { get { return null; } }
        public Node OwnerDocument { get { return GetOwnerDocument(); } }
        public virtual Node PreviousSibling { get { return GetPreviousSibling(); } }
        public virtual bool HasChildNodes { get { return GetLastChild() != null; } }
        public virtual Node[] Attributes { get { return null; } }
        public virtual IXdmSchemaInfo SchemaInfo { get { return null; } }
        public virtual XmlSchemaSet Schemas
        {
            get { Node d = OwnerDocument; return d != null && d != this ? d.Schemas : new XmlSchemaSet(); }
        }

        internal virtual Node GetOwnerDocument()
        {
            Node n = this;
            while (n.ParentNode != null)
                n = n.ParentNode;
            return n.NodeType == XdmNodeType.Document ? n : null;
        }
        internal virtual Node GetLastChild()
        {
            BasicNode last = null;
            for (BasicNode c = (this as BasicNode)?.GetFirstChild(); c != null; c = c.NextSibling)
                last = c;
            return last;
        }
        internal virtual Node GetPreviousSibling()
        {
            BasicNode prev = null, p = ParentNode as BasicNode;
            for (BasicNode c = p?.GetFirstChild(); c != null && c != this; c = c.NextSibling)
                prev = c;
            return prev;
        }

        public virtual Node GetAttributeNode(XmlQualifiedName name)
        {
            Node[] atts = Attributes;
            if (atts != null)
                foreach (Node a in atts)
                    if (name.Equals(a.NodeName))
                        return a;
            return null;
        }
        public virtual string GetPrefixOfNamespace(string nsuri)
        {
            Node p = ParentNode;
            return p == null ? null : p.GetPrefixOfNamespace(nsuri);
        }
        public virtual string GetNamespaceOfPrefix(string prefix)
        {
            Node p = ParentNode;
            return p == null ? null : p.GetNamespaceOfPrefix(prefix);
        }

        public virtual string InnerText
        {
            get { return StringValue; }
            set { throw new InvalidOperationException("cannot set the text of a " + NodeType + " node"); }
        }
        public virtual string OuterXml { get { return Serialize(true); } }
        public virtual string InnerXml
        {
            get { return Serialize(false); }
            set { throw new InvalidOperationException("cannot set the markup of a " + NodeType + " node"); }
        }
        public virtual void WriteTo(XmlWriter w)
        {
            w.WriteString(StringValue);
        }
        public virtual void WriteContentTo(XmlWriter w)
        {
            for (BasicNode c = (this as BasicNode)?.GetFirstChild(); c != null; c = c.NextSibling)
                c.WriteTo(w);
        }

        private string Serialize(bool outer)
        {
            StringWriter sw = new StringWriter();
            XmlWriterSettings s = new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment, OmitXmlDeclaration = true };
            using (XmlWriter w = XmlWriter.Create(sw, s))
            {
                if (outer) WriteTo(w); else WriteContentTo(w);
            }
            return sw.ToString();
        }
    }
}
