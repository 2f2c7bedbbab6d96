/*
 * Builds System.Xml DOM nodes from push events. exportNode creates a fresh XmlDocument, resets the
 * cursor and lets the base class replay the node as put* calls. current is the node that receives
 * new content, and result is the top-level node returned. An element start descends into the new
 * element, and an element end climbs back to its parent.
 */
using System.Xml;
using System.Qizx.Xdm;
using System.Qizx.Util;

namespace System.Qizx.Api.Util
{
    /// <summary>Copies a node into System.Xml DOM nodes (an XmlDocument for a document node).</summary>
    public class PushStreamToDOM : XMLPushStreamBase
    {
        private XmlDocument doc;
        private XmlNode current, result;

        public virtual object exportNode(Node node)
        {
            doc = new XmlDocument();
            current = result = null;
            putNodeCopy(node, 0);
            return result;
        }

        public override bool putDocumentStart()
        {
            // A document start is accepted only as the very first event, so a document cannot be
            // nested inside other output; otherwise this returns false.
            if (current != null || result != null)
                return false;
            current = result = doc;
            return true;
        }

        public override void putDocumentEnd()
        {
            // Clears the cursor; result still holds the document, so any further top-level node
            // makes Add throw.
            current = null;
        }

        public override void putElementStart(QName name)
        {
            XmlElement e = doc.CreateElement(name.Prefix, name.Name, name.Namespace);
            Add(e);
            current = e;
        }

        public override void putElementEnd(QName name)
        {
            // Climbs to the parent. After the outermost element of a bare element copy this
            // becomes null, because an element from CreateElement that was never appended has no
            // parent.
            current = current.ParentNode;
        }

        public override void putAttribute(QName name, string value)
        {
            XmlAttribute a = doc.CreateAttribute(name.Prefix, name.Name, name.Namespace);
            a.Value = value;
            Add(a);
        }

        public override void putNamespace(string prefix, string namespaceURI)
        {
            // An empty prefix gives a default declaration named xmlns; any other prefix gives
            // xmlns:prefix. Both use the namespace NamespaceContext.XMLNS.
            XmlAttribute a = string.IsNullOrEmpty(prefix) ? doc.CreateAttribute("xmlns", NamespaceContext.XMLNS)
                : doc.CreateAttribute("xmlns", prefix, NamespaceContext.XMLNS);
            a.Value = namespaceURI;
            Add(a);
        }

        public override void putText(string text)
        {
            Add(doc.CreateTextNode(text));
        }

        public override void putComment(string text)
        {
            Add(doc.CreateComment(text));
        }

        public override void putProcessingInstruction(string target, string value)
        {
            Add(doc.CreateProcessingInstruction(target, value));
        }

        private void Add(XmlNode n)
        {
            // Attributes are set on the current element, and other nodes are appended to the
            // current node. With no current node the first node becomes the result, and a second
            // one throws.
            if (n is XmlAttribute && current is XmlElement)
                ((XmlElement) current).SetAttributeNode((XmlAttribute) n);
            else if (current != null)
                current.AppendChild(n);
            else if (result == null)
                result = n;
            else
                throw new DataModelException("several top-level nodes");
        }
    }
}
