using System.Globalization;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>String comparison helpers.</summary>
    public static class StringValue
    {
        /// <summary>-1/0/1; a null collator means codepoint (ordinal) order.</summary>
        public static int compare(string a, string b, CompareInfo collator)
        {
            return Math.Sign(collator == null ? string.CompareOrdinal(a, b) : collator.Compare(a, b));
        }
    }
}
