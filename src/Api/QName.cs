using System.Xml;

namespace System.Qizx.Api
{
    /// <summary>Expanded name: Name = local name, Namespace = namespace URI, plus an optional prefix.</summary>
    [Serializable]
    public abstract class QName : XmlQualifiedName
    {
        private readonly string prefix;

        protected QName(string localName, string ns, string prefix) : base(localName, ns)
        {
            this.prefix = prefix ?? string.Empty;
        }

        public virtual string Prefix { get { return prefix; } }

        /// <summary>Orders by namespace URI, then local name (ordinal).</summary>
        public virtual int CompareTo(QName other)
        {
            int c = string.CompareOrdinal(Namespace, other.Namespace);
            if (c == 0) c = string.CompareOrdinal(Name, other.Name);
            return c < 0 ? -1 : c > 0 ? 1 : 0;
        }
    }
}
