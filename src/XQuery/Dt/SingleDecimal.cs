/*
 * A decimal item: numeric accessors convert, ValueAsString gives the canonical text, and CompareTo
 * compares exactly against integers and decimals but through double against other numbers.
 */
using System.Globalization;
using System.Qizx.Api;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>An xs:decimal value.</summary>
    [Serializable]
    public class SingleDecimal : BaseValue
    {
        private readonly decimal value;

        public SingleDecimal(decimal value)
        {
            this.value = value;
            itemType = XQType.DECIMAL;
        }

        public override decimal ValueAsDecimal { get { return value; } }
        public override double ValueAsDouble { get { return (double) value; } }
        public override float ValueAsFloat { get { return (float) value; } }
        public override bool ValueAsBoolean { get { return value != 0; } }
        public override object Object { get { return value; } }

        public override long ValueAsInteger
        {
            get {
                try {
                    // Truncates toward zero, e.g. 2.7 gives 2 and -2.7 gives -2; values outside
                    // the long range become FOCA0003.
                    return decimal.ToInt64(decimal.Truncate(value));
                } catch (OverflowException) {
                    throw new EvaluationException("FOCA0003", "decimal too large for an integer: " + ValueAsString);
                }
            }
        }

        /// <summary>Canonical form: no trailing zeros, no decimal point for integral values.</summary>
        public override string ValueAsString
        {
            get {
                string s = value.ToString(CultureInfo.InvariantCulture);
                // Zeros are trimmed only after a decimal point: 1.500 gives 1.5 and 2.00 gives 2,
                // while 100 keeps its zeros.
                if (s.IndexOf('.') >= 0)
                    s = s.TrimEnd('0').TrimEnd('.');
                // A result of -0 is shown as 0.
                return s == "-0" ? "0" : s;
            }
        }

        public override bool Equals(object that)
        {
            // == ignores scale, so 1.0 and 1.00 are equal, and decimal hashing agrees with that.
            return that is SingleDecimal && ((SingleDecimal) that).value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            int code = that.ItemType.quickCode();
            // Integers and decimals are compared exactly in decimal, so precision beyond double is
            // kept.
            if (code == XQItemType.Q_INTEGER || code == XQItemType.Q_DECIMAL)
                return Math.Sign(value.CompareTo(that.ValueAsDecimal));
            // Other types go through double, where compareNumbers decides comparability.
            return compareNumbers((double) value, that, context, flags);
        }
    }
}
