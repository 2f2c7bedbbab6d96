/*
 * Builds an Xdm node tree from push events. Most put* calls create a node through the document
 * returned by Doc and attach it under the node being filled, or make it the single top-level
 * result when nothing is open. Two fields carry the state between calls: root is the first
 * top-level node (or the document itself after putDocumentStart), and current is the open element
 * or document that new content joins. Element ends climb back through _parent, so starts and ends
 * must balance. harvest hands back root once the events are done.
 */
using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>
    /// Builds an Xdm tree from events. harvest() returns the document if putDocumentStart was called
    /// first, else the first top-level node (whose nodes are owned by a document that is not their parent).
    /// </summary>
    public class CorePushBuilder : XMLPushStreamBase
    {
        private readonly string baseURI;
        private XdmDocument doc;
        private XdmNode root;
        private XdmElement current;

        public CorePushBuilder(string baseURI)
        {
            this.baseURI = baseURI;
        }

        /// <summary>Builds nodes owned by an existing document (a document start fills that document).</summary>
        internal CorePushBuilder(XdmDocument ownerDocument)
        {
            doc = ownerDocument;
        }

        private XdmDocument Doc
        {
            // The document is created lazily on first use, with the builder's base URI; the
            // internal constructor supplies an existing document, so none is created then.
            get { return doc ?? (doc = new XdmDocument(baseURI)); }
        }

        public virtual BasicNode harvest()
        {
            return root;
        }

        public override bool putDocumentStart()
        {
            // A document start is refused (false) once any node is open or built, so a document
            // can only be the outermost node; putNodeCopy then copies its children inline.
            if (current != null || root != null)
                return false;
            root = current = Doc;
            return true;
        }

        public override void putDocumentEnd()
        {
            // Only current is cleared; root still holds the document for harvest.
            current = null;
        }

        public override void putElementStart(QName name)
        {
            XdmElement e = Doc.CreateElement(name.Prefix, name.Name, name.Namespace);
            Attach(e);
            current = e;
        }

        public override void putElementEnd(QName name)
        {
            // The end's name is not compared with the start; only an open element is required, so
            // an end while the document itself is current throws.
            if (current == null || current.NodeType != XdmNodeType.Element)
                throw new DataModelException("unbalanced element end");
            current = current._parent;
        }

        public override void putAttribute(QName name, string value)
        {
            XdmAttribute a = Doc.CreateAttribute(name.Prefix, name.Name, name.Namespace);
            a._strValue = value;
            // An attribute can be the whole result only when nothing was built yet; inside an
            // element it must come before any child, which the _lastChild test enforces.
            if (current == null && root == null)
                root = a;
            else if (current == null || current.NodeType != XdmNodeType.Element || current._lastChild != null)
                throw new DataModelException("XQTY0024", "attribute " + name.Name + " not allowed here");
            else
                current.AddAttribute(a);
        }

        public override void putNamespace(string prefix, string namespaceURI)
        {
            XdmNSAttribute ns = new XdmNSAttribute(Doc, prefix, namespaceURI);
            if (current == null && root == null)
                root = ns;
            else if (current == null || current.NodeType != XdmNodeType.Element)
                throw new DataModelException("XQTY0024", "namespace node not allowed here");
            else if (current.AddNamespace(ns))
                ns._parent = current;
        }

        public override void putText(string text)
        {
            // Null or empty text is dropped so it never makes an empty text node.
            if (string.IsNullOrEmpty(text))
                return;
            // Adjacent text merges into the preceding text node: putText("a") then putText("b") in
            // one element gives a single node "ab". With no open node root is checked, so a
            // top-level text node also absorbs later text.
            XdmNode last = current != null ? current._lastChild : root;
            if (last != null && last.NodeType == XdmNodeType.Text)
                last.AddText(text);
            else
                Attach(Doc.CreateTextNode(text));
        }

        public override void putComment(string text)
        {
            Attach(new XdmComment(Doc.DataModel, text));
        }

        public override void putProcessingInstruction(string target, string value)
        {
            Attach(new XdmProcessingInstruction(Doc.DataModel, target, value));
        }

        private void Attach(XdmNode node)
        {
            // With no open node only one top-level node is allowed; a second one throws.
            if (current != null)
                current.AppendChild(node);
            else if (root == null)
                root = node;
            else
                throw new DataModelException("several top-level nodes");
        }
    }
}
