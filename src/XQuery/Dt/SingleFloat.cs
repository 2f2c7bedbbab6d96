/*
 * Holds one xs:float and reuses SingleDouble's static conversions on the value widened to double.
 * Integer and decimal conversion therefore follow the same truncation and range rules, while the
 * string form uses the float's own round-trip digits.
 */
using System.Globalization;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>An xs:float value.</summary>
    [Serializable]
    public class SingleFloat : BaseValue
    {
        private readonly float value;

        public SingleFloat(float value)
        {
            this.value = value;
            itemType = XQType.FLOAT;
        }

        public override float ValueAsFloat { get { return value; } }
        public override double ValueAsDouble { get { return value; } }
        public override bool ValueAsBoolean { get { return value != 0 && !float.IsNaN(value); } }
        public override object Object { get { return value; } }
        public override long ValueAsInteger { get { return SingleDouble.toInteger(value); } }
        public override decimal ValueAsDecimal { get { return SingleDouble.toDecimal(value); } }
        /// <summary>
        /// The float is formatted itself, so 0.1f gives "0.1" rather than the longer digits of its
        /// widened double.
        /// </summary>
        public override string ValueAsString { get { return SingleDouble.format(value, value.ToString("R", CultureInfo.InvariantCulture)); } }

        public override bool Equals(object that)
        {
            // Only another SingleFloat can be equal; a SingleDouble of the same number is not.
            return that is SingleFloat && ((SingleFloat) that).value.Equals(value);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            return compareNumbers(value, that, context, flags);
        }
    }
}
