/*
 * Node item types, each optionally tied to one node kind; getTypeByKind maps a kind to its shared
 * type and acceptsItem tests items against the kind.
 */
using System.Qizx.Api;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>Node item types: node(), element(), document-node() ...</summary>
    [Serializable]
    public class NodeType : XQItemType
    {
        /// <summary>
        /// Null means any node kind is accepted, as for node().
        /// </summary>
        private readonly XdmNodeType? kind;

        internal NodeType(string display, XQItemType parent, XdmNodeType? kind) : base(display, parent, 0)
        {
            this.kind = kind;
        }

        public static XQItemType getTypeByKind(XdmNodeType kind)
        {
            switch (kind) {
            case XdmNodeType.Document: return DOCUMENT;
            case XdmNodeType.Element: return ELEMENT;
            case XdmNodeType.Attribute: return ATTRIBUTE;
            case XdmNodeType.Namespace: return NAMESPACE;
            case XdmNodeType.Text: return TEXT;
            case XdmNodeType.Comment: return COMMENT;
            case XdmNodeType.ProcessingInstruction: return PI;
            }
            // Kinds without a case fall back to the generic node type.
            return NODE;
        }

        public override bool acceptsItem(XQItem item)
        {
            // Null and non-node items are rejected before GetNode is called.
            return item != null && item.IsNode && (kind == null || item.GetNode().NodeType == kind.Value);
        }
    }
}
