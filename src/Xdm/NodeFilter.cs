using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>Node test used by the axis iterators (a null filter accepts every node).</summary>
    public interface NodeFilter
    {
        bool Accepts(XdmNodeType kind, QName name);
    }

    /// <summary>Kind and name test; a null kind, namespace or local name is a wildcard.</summary>
    [Serializable]
    public class BaseNodeFilter : NodeFilter
    {
        protected XdmNodeType? kind;
        protected string namespaceURI, localName;

        public BaseNodeFilter(XdmNodeType? kind, string namespaceURI, string localName)
        {
            this.kind = kind;
            this.namespaceURI = namespaceURI;
            this.localName = localName;
        }

        public virtual bool Accepts(XdmNodeType kind, QName name)
        {
            if (this.kind != null && this.kind.Value != kind)
                return false;
            if (namespaceURI != null && (name == null || name.Namespace != namespaceURI))
                return false;
            return localName == null || (name != null && name.Name == localName);
        }

        public override string ToString()
        {
            string n = (namespaceURI == null ? "*" : "{" + namespaceURI + "}") + ":" + (localName ?? "*");
            return (kind == null ? "node" : kind.Value.ToString()) + "(" + n + ")";
        }
    }
}
