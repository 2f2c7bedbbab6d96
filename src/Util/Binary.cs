/*
 * Parses base64 and hex text into bytes, reporting bad input as XQuery error FORG0001.
 */
using System;
using System.Qizx.Api;

namespace System.Qizx.Util
{
    /// <summary>xs:base64Binary and xs:hexBinary lexical parsing.</summary>
    public class Binary
    {
        public static byte[] parseBase64Binary(string s)
        {
            try {
                // Null is read as empty text, giving an empty array; surrounding whitespace is
                // trimmed first.
                return Convert.FromBase64String(s == null ? "" : s.Trim());
            } catch (FormatException) {
                throw new EvaluationException("FORG0001", "invalid base64Binary value '" + s + "'");
            }
        }

        public static byte[] parseHexBinary(string s)
        {
            try {
                // Odd length or non-hex digits raise FormatException; upper and lower case both
                // parse.
                return Convert.FromHexString(s == null ? "" : s.Trim());
            } catch (FormatException) {
                throw new EvaluationException("FORG0001", "invalid hexBinary value '" + s + "'");
            }
        }
    }
}
