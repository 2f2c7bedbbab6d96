using System;
using System.Collections.Generic;

namespace System.Qizx.Util
{
    /// <summary>Prefix to namespace URI mappings; a later mapping of a prefix replaces an earlier one.</summary>
    public class NamespaceContext
    {
        public const string XML = "http://www.w3.org/XML/1998/namespace";
        public const string XMLNS = "http://www.w3.org/2000/xmlns/";
        public const string XSD = "http://www.w3.org/2001/XMLSchema";
        public const string ERR = "http://www.w3.org/2005/xqt-errors";

        private readonly Dictionary<string, string> mappings = new Dictionary<string, string>();

        public virtual void addMapping(string prefix, string uri)
        {
            mappings[prefix ?? ""] = uri;
        }

        /// <summary>Returns a prefix mapped to the URI, or null.</summary>
        public virtual string getPrefix(string uri)
        {
            foreach (KeyValuePair<string, string> m in mappings)
                if (m.Value == uri)
                    return m.Key;
            return null;
        }
    }
}
