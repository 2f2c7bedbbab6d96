using System;
using System.Globalization;
using System.Qizx.Api;
using System.Text.RegularExpressions;

namespace System.Qizx.Xdm
{
    /// <summary>xs: lexical conversions; bad input throws EvaluationException FORG0001.</summary>
    public class Conversion
    {
        private static readonly CultureInfo CI = CultureInfo.InvariantCulture;
        private static readonly Regex DECIMAL = new Regex(@"^[+-]?([0-9]+(\.[0-9]*)?|\.[0-9]+)\z");
        private static readonly Regex DOUBLE = new Regex(@"^[+-]?([0-9]+(\.[0-9]*)?|\.[0-9]+)([eE][+-]?[0-9]+)?\z");

        private static EvaluationException Invalid(string type, string s)
        {
            return new EvaluationException("FORG0001", "invalid value for " + type + ": '" + s + "'");
        }

        public static long toInteger(string s)
        {
            long v;
            string t = s == null ? "" : s.Trim();
            // Only a leading sign is allowed, so '1.0', '1e3' and values past the long range all
            // fail.
            if (!long.TryParse(t, NumberStyles.AllowLeadingSign, CI, out v))
                throw Invalid("xs:integer", s);
            return v;
        }

        public static double toDouble(string s)
        {
            string t = s == null ? "" : s.Trim();
            // The special literals are matched after trimming and before the regex, which would
            // reject them.
            switch (t) {
                case "INF": case "+INF": return double.PositiveInfinity;
                case "-INF": return double.NegativeInfinity;
                case "NaN": return double.NaN;
            }
            // The regex demands at least one digit, so '.5', '1.' and '1e5' pass, while 'e5' and
            // '.' fail.
            if (!DOUBLE.IsMatch(t))
                throw Invalid("xs:double", s);
            return double.Parse(t, NumberStyles.Float, CI);
        }

        public static float toFloat(string s)
        {
            // Narrowing follows the C# double-to-float cast, so a double beyond float range
            // becomes infinity.
            return (float) toDouble(s);
        }

        /// <summary>allowExponent: also accept the double forms with an exponent.</summary>
        public static decimal toDecimal(string s, bool allowExponent)
        {
            string t = s == null ? "" : s.Trim();
            decimal v;
            // Even with allowExponent set, INF and NaN fail the pattern. A form that matches but
            // lies outside decimal range fails TryParse and gets the same error.
            if (!(allowExponent ? DOUBLE : DECIMAL).IsMatch(t)
                || !decimal.TryParse(t, NumberStyles.Float, CI, out v))
                throw Invalid("xs:decimal", s);
            return v;
        }

        public static decimal divide(decimal d, int n)
        {
            // A zero n throws DivideByZeroException, not FORG0001.
            return d / n;
        }

        /// <summary>True if d fits in a long.</summary>
        public static bool isIntegerRange(double d)
        {
            // The bounds are -2^63, included, and 2^63, excluded; long.MaxValue as a double rounds
            // up to 2^63.
            return d >= -9.223372036854775808E18 && d < 9.223372036854775808E18;
        }

        /// <summary>Rounds to the nearest integer, halves toward positive infinity.</summary>
        public static decimal round(decimal d)
        {
            // Adds 0.5 and then floors: 2.5 gives 3, -2.5 gives -2, and -2.6 gives -3.
            return decimal.Floor(d + 0.5m);
        }

        public static string ToString(long v)
        {
            return v.ToString(CI);
        }
    }
}
