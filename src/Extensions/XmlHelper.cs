/*
 * Trims, then splits a lexical QName at its first colon. Null gives an empty prefix and local
 * name, and "a:b:c" gives "a" and "b:c".
 */
using System;

namespace System.Qizx.Extensions
{
    public static class XmlHelper
    {
        /// <summary>Splits "prefix:local" ; the prefix is "" when absent.</summary>
        public static void Split(string qname, out string prefix, out string localName)
        {
            string s = qname == null ? "" : qname.Trim();
            int colon = s.IndexOf(':');
            prefix = colon < 0 ? "" : s.Substring(0, colon);
            localName = s.Substring(colon + 1);
        }
    }
}
