using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>A QName that keeps the prefix it was written with (not interned).</summary>
    [Serializable]
    public class XQName : QName
    {
        protected XQName(string namespaceURI, string localName, string prefix) : base(localName, namespaceURI, prefix) { }

        public static QName Get(string namespaceURI, string localName, string prefix)
        {
            return new XQName(namespaceURI, localName, prefix);
        }

        /// <summary>The name of an element or attribute node, with its prefix.</summary>
        internal static QName Of(Node n)
        {
            return Get(n.NamespaceURI, n.LocalName, n.Prefix);
        }
    }
}
