using System;

namespace System.Qizx.Util.Basic
{
    public class FileUtil
    {
        /// <summary>Resolves uri against baseUri (returned unchanged when baseUri is null or empty).</summary>
        public static string resolve(string baseUri, string uri)
        {
            if (string.IsNullOrEmpty(baseUri))
                return uri;
            Uri b, r;
            if (Uri.TryCreate(baseUri, UriKind.Absolute, out b) && Uri.TryCreate(b, uri, out r))
                return r.ToString();
            return baseUri.Substring(0, baseUri.LastIndexOf('/') + 1) + uri;
        }

        /// <summary>Converts a string to a (relative or absolute) Uri, or null if it is not one.</summary>
        public static Uri uriConvert(string s)
        {
            Uri u;
            return s != null && Uri.TryCreate(s, UriKind.RelativeOrAbsolute, out u) ? u : null;
        }
    }
}
