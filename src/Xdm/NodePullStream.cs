/*
 * Turns a node tree into a pull stream and back. NodePullStream walks depth-first from the root,
 * one event per moveToNext, keeping node (the position), leaving (whether that node's end was just
 * reported) and ev (the last event) as state. At an element start it snapshots the attributes and
 * namespace nodes for the index accessors. PullStreamConverter reads such a stream up to End and
 * replays each event into a CorePushBuilder, returning the built node.
 */
using System.Collections.Generic;
using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>Pull stream of the events of a node and its content.</summary>
    public class NodePullStream : XMLPullStream
    {
        private readonly XdmNode root;
        private XdmNode node;
        private bool leaving;
        private XMLPullStreamEvent ev = XMLPullStreamEvent.Start;
        private Node[] attributes;
        private readonly List<XdmNode> namespaces = new List<XdmNode>();

        public NodePullStream(XdmNode node)
        {
            root = node;
        }

        public XMLPullStreamEvent moveToNext()
        {
            // Start means nothing was read yet, so the first call enters the root; once End is
            // reached every later call returns End again.
            switch (ev)
            {
                case XMLPullStreamEvent.End:
                    return ev;
                case XMLPullStreamEvent.Start:
                    return Enter(root);
            }
            // Right after a document or element start, descend to the first child; with no child
            // the node's end follows at once.
            if (!leaving && (ev == XMLPullStreamEvent.DocumentStart || ev == XMLPullStreamEvent.ElementStart))
            {
                XdmNode child = (XdmNode) node.GetFirstChild();
                return child != null ? Enter(child) : Leave(node);
            }
            // Reaching the root again ends the stream, so the root's siblings are never visited:
            // for a lone text root the first call gives Text and the second End.
            if (node == root)
                return ev = XMLPullStreamEvent.End;
            XdmNode next = (XdmNode) node.NextSibling;
            // Without a next sibling the parent's end is reported and the parent becomes node with
            // leaving set, so the next call moves to its sibling instead of descending again.
            return next != null ? Enter(next) : Leave(node._parent);
        }

        private XMLPullStreamEvent Enter(XdmNode n)
        {
            node = n;
            leaving = false;
            switch (n.NodeType)
            {
                case XdmNodeType.Document: return ev = XMLPullStreamEvent.DocumentStart;
                case XdmNodeType.Element:
                    attributes = n.Attributes;
                    namespaces.Clear();
                    // The element's _attributes chain, linked by _nextSibling, is scanned and only
                    // its namespace nodes are collected.
                    for (XdmNode a = ((XdmElement) n)._attributes; a != null; a = a._nextSibling)
                        if (a.NodeType == XdmNodeType.Namespace)
                            namespaces.Add(a);
                    return ev = XMLPullStreamEvent.ElementStart;
                case XdmNodeType.Attribute: return ev = XMLPullStreamEvent.Attribute;
                case XdmNodeType.Namespace: return ev = XMLPullStreamEvent.Namespace;
                case XdmNodeType.Comment: return ev = XMLPullStreamEvent.Comment;
                case XdmNodeType.ProcessingInstruction: return ev = XMLPullStreamEvent.ProcessingInstruction;
                // Any remaining kind is reported as Text.
                default: return ev = XMLPullStreamEvent.Text;
            }
        }

        private XMLPullStreamEvent Leave(XdmNode n)
        {
            node = n;
            leaving = true;
            return ev = n.NodeType == XdmNodeType.Document ? XMLPullStreamEvent.DocumentEnd : XMLPullStreamEvent.ElementEnd;
        }

        private static QName NameOf(Node n)
        {
            // Element and attribute names are rebuilt with XQName.Of so their prefix is kept;
            // other kinds use NodeName as it stands.
            return n.NodeType == XdmNodeType.Element || n.NodeType == XdmNodeType.Attribute
                ? XQName.Of(n) : n.NodeName;
        }

        public QName Name { get { return node == null || ev == XMLPullStreamEvent.End ? null : NameOf(node); } }

        public string Value
        {
            get
            {
                switch (ev)
                {
                    case XMLPullStreamEvent.Text: case XMLPullStreamEvent.Comment: case XMLPullStreamEvent.ProcessingInstruction:
                    case XMLPullStreamEvent.Attribute: case XMLPullStreamEvent.Namespace:
                        return node.StringValue;
                    default:
                        return null;
                }
            }
        }

        private bool AtElementStart { get { return ev == XMLPullStreamEvent.ElementStart; } }
        /// <summary>
        /// Counts are zero except right after an element start; the index accessors read the last
        /// snapshot without checks.
        /// </summary>
        public int AttributeCount { get { return AtElementStart ? attributes.Length : 0; } }
        public QName GetAttributeName(int index) { return NameOf(attributes[index]); }
        public string GetAttributeValue(int index) { return attributes[index].StringValue; }
        public int NamespaceCount { get { return AtElementStart ? namespaces.Count : 0; } }
        /// <summary>
        /// A namespace node's local name is its prefix and its string value the URI.
        /// </summary>
        public string GetNamespacePrefix(int index) { return namespaces[index].LocalName; }
        public string GetNamespaceURI(int index) { return namespaces[index].StringValue; }
    }

    /// <summary>Rebuilds a node from a pull stream.</summary>
    public class PullStreamConverter
    {
        public static Api.Item buildNode(XMLPullStream source)
        {
            CorePushBuilder b = new CorePushBuilder((string) null);
            for (XMLPullStreamEvent ev = source.moveToNext(); ev != XMLPullStreamEvent.End; ev = source.moveToNext())
            {
                switch (ev)
                {
                    case XMLPullStreamEvent.DocumentStart: b.putDocumentStart(); break;
                    case XMLPullStreamEvent.DocumentEnd: b.putDocumentEnd(); break;
                    case XMLPullStreamEvent.ElementStart:
                        b.putElementStart(source.Name);
                        // Namespaces and attributes are replayed right after the element start,
                        // before any child event, since the builder rejects attributes once the
                        // element has a child.
                        for (int i = 0; i < source.NamespaceCount; i++)
                            b.putNamespace(source.GetNamespacePrefix(i), source.GetNamespaceURI(i));
                        for (int i = 0; i < source.AttributeCount; i++)
                            b.putAttribute(source.GetAttributeName(i), source.GetAttributeValue(i));
                        break;
                    case XMLPullStreamEvent.ElementEnd: b.putElementEnd(source.Name); break;
                    case XMLPullStreamEvent.Text: b.putText(source.Value); break;
                    case XMLPullStreamEvent.Comment: b.putComment(source.Value); break;
                    // The target of a processing instruction is the local part of its name.
                    case XMLPullStreamEvent.ProcessingInstruction: b.putProcessingInstruction(source.Name.Name, source.Value); break;
                    case XMLPullStreamEvent.Attribute: b.putAttribute(source.Name, source.Value); break;
                    case XMLPullStreamEvent.Namespace: b.putNamespace(source.Name.Name, source.Value); break;
                }
            }
            // The result is the document if the stream began with DocumentStart, else its first
            // top-level node.
            return b.harvest();
        }
    }
}
