/*
 * Holds one xs:double and gives its conversions to the other numeric types, to boolean and to the
 * XQuery canonical string. toInteger, toDecimal and format are static, so SingleFloat reuses them
 * on a widened float. format takes the round-trip string as a separate argument, so each caller
 * supplies the shortest digits for its own precision.
 */
using System.Globalization;
using System.Qizx.Api;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>An xs:double value.</summary>
    [Serializable]
    public class SingleDouble : BaseValue
    {
        private readonly double value;

        public SingleDouble(double value)
        {
            this.value = value;
            itemType = XQType.DOUBLE;
        }

        public override double ValueAsDouble { get { return value; } }
        public override float ValueAsFloat { get { return (float) value; } }
        /// <summary>
        /// Zero and NaN are false; every other value, infinities included, is true.
        /// </summary>
        public override bool ValueAsBoolean { get { return value != 0 && !double.IsNaN(value); } }
        public override object Object { get { return value; } }
        public override long ValueAsInteger { get { return toInteger(value); } }
        public override decimal ValueAsDecimal { get { return toDecimal(value); } }
        public override string ValueAsString { get { return format(value, value.ToString("R", CultureInfo.InvariantCulture)); } }

        public override bool Equals(object that)
        {
            // double.Equals treats NaN as equal to NaN, unlike ==, and only another SingleDouble
            // can match.
            return that is SingleDouble && ((SingleDouble) that).value.Equals(value);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            return compareNumbers(value, that, context, flags);
        }

        internal static long toInteger(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
                throw new EvaluationException("FOCA0002", "cannot convert " + d + " to an integer");
            // Truncation goes toward zero, so -3.7 becomes -3 before the range test.
            d = Math.Truncate(d);
            // Magnitudes at or above this bound fail with FOCA0003 before the cast to long.
            if (!(Math.Abs(d) < 9.2233720368547758E18))
                throw new EvaluationException("FOCA0003", "value too large for an integer: " + d);
            return (long) d;
        }

        internal static decimal toDecimal(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
                throw new EvaluationException("FOCA0002", "cannot convert " + d + " to a decimal");
            try {
                // The decimal cast throws OverflowException for magnitudes beyond decimal's range,
                // which is reported as FOCA0001.
                return (decimal) d;
            } catch (OverflowException) {
                throw new EvaluationException("FOCA0001", "value too large for a decimal: " + d);
            }
        }

        /// <summary>
        /// XQuery canonical form of a double/float from its round-trip string r: NaN, INF, -INF;
        /// plain decimal notation (no ".0" when integral) for magnitudes in [1e-6, 1e6), else 1.5E20 style.
        /// </summary>
        internal static string format(double d, string r)
        {
            if (double.IsNaN(d))
                return "NaN";
            if (double.IsInfinity(d))
                return d > 0 ? "INF" : "-INF";
            if (d == 0)
                return "0";
            // The round-trip string may carry an exponent, as in "1.5E+20". The exponent is parsed
            // off, with int.Parse accepting the '+', and kept apart from the mantissa.
            int exp = 0, e = r.IndexOfAny(new[] { 'E', 'e' });
            string mant = r;
            if (e >= 0) {
                exp = int.Parse(r.Substring(e + 1), CultureInfo.InvariantCulture);
                mant = r.Substring(0, e);
            }
            bool neg = mant[0] == '-';
            if (neg)
                mant = mant.Substring(1);
            int dot = mant.IndexOf('.');
            string digits = dot < 0 ? mant : mant.Remove(dot, 1);
            // point counts how many digits come before the decimal point once the exponent is
            // applied: "1.5E+20" gives digits "15" and point 1 + 20 = 21.
            int point = (dot < 0 ? mant.Length : dot) + exp; // position of the decimal point in digits
            int lead = 0;
            // Leading zeros are dropped and each one moves point one place left, but at least one
            // digit stays. For "0.001", digits "0001" with point 1 become "1" with point -2.
            while (lead < digits.Length - 1 && digits[lead] == '0') {
                lead++;
                point--;
            }
            // Trailing zeros are dropped too, so 100 keeps digits "1" with point 3. Because d is
            // nonzero here, a nonzero digit always remains.
            digits = digits.Substring(lead).TrimEnd('0');
            string s;
            double a = Math.Abs(d);
            // In plain notation, point -2 gives "0.001" by padding two zeros after "0.", point 3
            // with digits "1" gives "100" by padding after the digits, and any other point splits
            // the digits.
            if (a >= 1e-6 && a < 1e6) {
                if (point <= 0)
                    s = "0." + new string('0', -point) + digits;
                else if (point >= digits.Length)
                    s = digits + new string('0', point - digits.Length);
                else
                    s = digits.Substring(0, point) + "." + digits.Substring(point);
            } else
                s = digits.Substring(0, 1) + "." + (digits.Length > 1 ? digits.Substring(1) : "0")
                    + "E" + (point - 1).ToString(CultureInfo.InvariantCulture);
            return neg ? "-" + s : s;
        }
    }
}
