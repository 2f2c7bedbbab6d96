/*
 * Cursor over a node's children for foreach. The first MoveNext reads GetFirstChild and later
 * calls follow NextSibling, so it stops after the parent's last child. Reset rewinds, and Current
 * is null before starting and after the end.
 */
using System.Collections;

namespace System.Qizx.Xdm
{
    /// <summary>Enumerates the children of a node.</summary>
    public class XdmNodeList : IEnumerator
    {
        private readonly XdmNode node;
        private XdmNode current;
        private bool started;

        public XdmNodeList(XdmNode node)
        {
            this.node = node;
        }

        public object Current { get { return current; } }

        public bool MoveNext()
        {
            if (!started)
                current = (XdmNode) node.GetFirstChild();
            else if (current != null)
                current = (XdmNode) current.NextSibling;
            started = true;
            return current != null;
        }

        public void Reset()
        {
            started = false;
            current = null;
        }
    }
}
