/*
 * Abstract node base that joins XQuery data-model accessors with XmlNode-like members. Most
 * members are abstract. The concrete defaults for previous sibling, last child and child presence
 * walk the first-child/next-sibling chain of BasicNode, so their cost grows with the number of
 * siblings. They yield null when the node, or its parent, is not a BasicNode.
 */
using System.Xml;
using System.Xml.Schema;
using System.Qizx.Xdm;

namespace System.Qizx.Api
{
    /// <summary>XmlNode-style base of every data-model node; sibling and child defaults walk the BasicNode tree.</summary>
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

        public abstract string LocalName { get; }
        public abstract string NamespaceURI { get; }
        public abstract string Prefix { get; set; }
        public abstract string Name { get; }
        public abstract Node ParentNode { get; }
        public abstract Node[] Attributes { get; }
        public abstract XmlSchemaSet Schemas { get; }
        public abstract string InnerText { get; set; }
        public abstract string OuterXml { get; }
        public abstract string InnerXml { get; set; }
        public abstract Node GetAttributeNode(XmlQualifiedName name);
        public abstract string GetPrefixOfNamespace(string nsuri);
        public abstract string GetNamespaceOfPrefix(string prefix);
        public abstract void WriteTo(XmlWriter w);
        public abstract void WriteContentTo(XmlWriter w);
        internal abstract Node GetOwnerDocument();

        public Node OwnerDocument { get { return GetOwnerDocument(); } }
        public virtual Node PreviousSibling { get { return GetPreviousSibling(); } }
        /// <summary>
        /// True when the child scan finds any child; a node that is not a BasicNode reports false
        /// unless a subclass overrides this.
        /// </summary>
        public virtual bool HasChildNodes { get { return GetLastChild() != null; } }
        public virtual IXdmSchemaInfo SchemaInfo { get { return null; } }

        internal virtual Node GetLastChild()
        {
            BasicNode last = null;
            // Walks every child from the first and keeps the last one seen; a node with no
            // children gives null.
            for (BasicNode c = (this as BasicNode)?.GetFirstChild(); c != null; c = c.NextSibling)
                last = c;
            return last;
        }
        internal virtual Node GetPreviousSibling()
        {
            BasicNode prev = null, p = ParentNode as BasicNode;
            // Scans the parent's children until it reaches this node, compared by reference, and
            // returns the child seen just before it. A first child, or a node without a BasicNode
            // parent, gets null.
            for (BasicNode c = p?.GetFirstChild(); c != null && c != this; c = c.NextSibling)
                prev = c;
            return prev;
        }
    }
}
