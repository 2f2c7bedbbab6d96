/*
 * Substring search that is ordinal without a collator and culture-aware through CompareInfo
 * otherwise.
 */
using System;
using System.Globalization;

namespace System.Qizx.Util
{
    /// <summary>Collation helpers; a null collator means codepoint comparison.</summary>
    public class Collations
    {
        public static int indexOf(string s, string pattern, CompareInfo collator)
        {
            if (collator == null)
                return s.IndexOf(pattern, StringComparison.Ordinal);
            // Returns -1 when the pattern is absent.
            return collator.IndexOf(s, pattern, CompareOptions.None);
        }
    }
}
