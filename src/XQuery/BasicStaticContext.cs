using System.Qizx.Util;

namespace System.Qizx.XQuery
{
    /// <summary>Static properties of a query (base URI).</summary>
    public class BasicStaticContext
    {
        public virtual string BaseURI { get; set; } = "";

        /// <summary>In-scope namespace prefixes, used to print names.</summary>
        public virtual NamespaceContext InScopeNamespaces { get; } = new NamespaceContext();
    }
}
