/*
 * Interns qualified names in a process-wide concurrent dictionary keyed by namespace and local
 * name, so equal names share one instance. Null parts are stored as empty strings, so
 * GetQName(null, "a") and GetQName("", "a") return the same object.
 */
using System.Collections.Concurrent;
using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>Interned name: GetQName returns the same instance for the same namespace and local name.</summary>
    [Serializable]
    public class IQName : QName
    {
        private static readonly ConcurrentDictionary<(string, string), IQName> names = new ConcurrentDictionary<(string, string), IQName>();

        /// <summary>
        /// Only the XML namespace gets a prefix, "xml"; every other name has a null prefix.
        /// </summary>
        private IQName(string namespaceURI, string localName) : base(localName, namespaceURI, namespaceURI == Util.NamespaceContext.XML ? "xml" : null) { }

        public static IQName GetQName(string localName)
        {
            return GetQName(string.Empty, localName);
        }

        public static IQName GetQName(string namespaceURI, string localName)
        {
            return names.GetOrAdd((namespaceURI ?? string.Empty, localName ?? string.Empty), k => new IQName(k.Item1, k.Item2));
        }
    }
}
