using System.Qizx.Api;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.Xdm
{
    /// <summary>
    /// Node sequence walking from an origin node with Step(previous) (previous null = first),
    /// keeping the nodes the filter accepts; the current item is the current node.
    /// </summary>
    [Serializable]
    public abstract class NodeSequenceBase : GenericValue
    {
        protected XdmNode origin;
        protected NodeFilter nodeFilter;
        protected XdmNode currentNode;
        private bool finished;

        protected NodeSequenceBase(XdmNode origin, NodeFilter nodeFilter)
        {
            this.origin = origin;
            this.nodeFilter = nodeFilter;
        }

        protected abstract XdmNode Step(XdmNode previous);

        public override bool Next()
        {
            if (finished)
                return false;
            do
            {
                currentNode = Step(currentNode);
            } while (currentNode != null && nodeFilter != null && !nodeFilter.Accepts(currentNode.NodeType, currentNode.NodeName));
            item = currentNode;
            finished = currentNode == null;
            return !finished;
        }

        // helpers shared by the axes
        internal static bool IsAttr(XdmNode n)
        {
            XdmNodeType t = n.NodeType;
            return t == XdmNodeType.Attribute || t == XdmNodeType.Namespace;
        }

        internal static XdmNode NextSib(XdmNode n)
        {
            return IsAttr(n) ? null : (XdmNode) n.NextSibling;
        }

        internal static XdmNode PrevSib(XdmNode n)
        {
            return IsAttr(n) ? null : (XdmNode) n.PreviousSibling;
        }

        /// <summary>Next node in document order that is not inside n (null at the end of top, if given).</summary>
        internal static XdmNode After(XdmNode n, XdmNode top)
        {
            for (; n != null && n != top; n = n._parent)
            {
                XdmNode s = NextSib(n);
                if (s != null)
                    return s;
            }
            return null;
        }

        /// <summary>Next node in document order (children first), staying inside top if given.</summary>
        internal static XdmNode NextInDoc(XdmNode n, XdmNode top)
        {
            XdmNode c = (XdmNode) n.GetFirstChild();
            return c ?? After(n, top);
        }

        /// <summary>Previous node in document order (a parent comes after its children in this walk).</summary>
        internal static XdmNode PrevInDoc(XdmNode n)
        {
            XdmNode s = PrevSib(n);
            if (s == null)
                return n._parent;
            for (XdmElement e = s as XdmElement; e != null && e._lastChild != null; e = s as XdmElement)
                s = e._lastChild;
            return s;
        }
    }
}
