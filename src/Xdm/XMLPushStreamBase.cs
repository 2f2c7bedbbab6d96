/*
 * Base for receivers of XML events: subclasses implement the put* events, and this class adds atom
 * spacing and recursive node copying. putAtomText and noSpace share the spaceNeeded flag so
 * consecutive atomic values are separated by one space. putNodeCopy replays a node and its
 * descendants as put* events, recursing through CopyChildren.
 */
using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>Receiver of XML events; put* may throw DataModelException.</summary>
    public abstract class XMLPushStreamBase : XMLPushStream
    {
        /// <summary>True after an atom: the next atom is separated by a space.</summary>
        protected bool spaceNeeded;

        /// <summary>Returns true when a document node is really started (else content goes inline).</summary>
        public abstract bool putDocumentStart();
        public abstract void putDocumentEnd();
        public abstract void putElementStart(QName name);
        public abstract void putElementEnd(QName name);
        public abstract void putAttribute(QName name, string value);
        public abstract void putNamespace(string prefix, string namespaceURI);
        public abstract void putText(string text);
        public abstract void putComment(string text);
        public abstract void putProcessingInstruction(string target, string value);

        /// <summary>The next atom needs no separating space.</summary>
        public virtual void noSpace()
        {
            spaceNeeded = false;
        }

        /// <summary>Text of an atomic value: separated by a space from a preceding atom.</summary>
        public virtual void putAtomText(string text)
        {
            // putAtomText("1") then putAtomText("2") sends "1" and " 2"; a noSpace call between
            // them drops the space.
            putText(spaceNeeded ? " " + text : text);
            spaceNeeded = true;
        }

        public virtual void putNodeCopy(Node node, int copyNsMode)
        {
            BasicNode bn = (BasicNode) node;
            switch (node.NodeType)
            {
                case XdmNodeType.Document:
                    // When the receiver refuses a document start the children go inline, no end is
                    // sent, and noSpace keeps a following atom from getting a leading space.
                    bool started = putDocumentStart();
                    CopyChildren(bn, copyNsMode);
                    if (started) putDocumentEnd(); else noSpace();
                    break;
                case XdmNodeType.Element:
                    QName name = XQName.Of(node);
                    putElementStart(name);
                    XdmElement xe = node as XdmElement;
                    // With copyNsMode 0, the namespace nodes of an XdmElement are copied as
                    // declarations; any other mode, or a node that is not an XdmElement, copies
                    // none.
                    if (copyNsMode == 0 && xe != null)
                        for (XdmNode a = xe._attributes; a != null; a = a._nextSibling)
                            if (a.NodeType == XdmNodeType.Namespace)
                                putNamespace(a.LocalName, a.StringValue);
                    // Attributes are sent before the children because receivers such as
                    // CorePushBuilder reject attributes after content.
                    Node[] atts = node.Attributes;
                    if (atts != null)
                        foreach (Node a in atts)
                            putAttribute(XQName.Of(a), a.StringValue);
                    CopyChildren(bn, copyNsMode);
                    putElementEnd(name);
                    break;
                case XdmNodeType.Attribute:
                    putAttribute(XQName.Of(node), node.StringValue);
                    break;
                case XdmNodeType.Namespace:
                    putNamespace(node.LocalName, node.StringValue);
                    break;
                case XdmNodeType.Text:
                    putText(node.StringValue);
                    break;
                case XdmNodeType.Comment:
                    putComment(node.StringValue);
                    break;
                case XdmNodeType.ProcessingInstruction:
                    putProcessingInstruction(node.NodeName.Name, node.StringValue);
                    break;
            }
        }

        private void CopyChildren(BasicNode node, int copyNsMode)
        {
            for (BasicNode c = node.GetFirstChild(); c != null; c = c.NextSibling)
                putNodeCopy(c, copyNsMode);
        }
    }
}
