/*
 * Holds a string with its item type, xs:string by default. Numeric views parse the text through
 * Conversion, and date views cast it with the wanted type's cast. Comparison uses a collator
 * against string-like items and nodes, and is numeric for a value whose own type has the
 * Q_ANYDOUBLE code.
 */
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>A string value, or a value of a string-like type (untypedAtomic, anyURI, token ...).</summary>
    [Serializable]
    public class SingleString : BaseValue
    {
        private readonly string value;

        public SingleString(string value) : this(value, XQType.STRING) { }

        public SingleString(string value, XQItemType type)
        {
            this.value = value;
            itemType = type;
        }

        public override string ValueAsString { get { return value; } }
        public override object Object { get { return value; } }
        /// <summary>
        /// Only the empty string is false, so "false" and "0" are true.
        /// </summary>
        public override bool ValueAsBoolean { get { return value.Length != 0; } }
        public override long ValueAsInteger { get { return Conversion.toInteger(value); } }
        public override decimal ValueAsDecimal { get { return Conversion.toDecimal(value, true); } }
        public override double ValueAsDouble { get { return Conversion.toDouble(value); } }
        public override float ValueAsFloat { get { return Conversion.toFloat(value); } }
        public override XQDate ValueAsDate { get { return (XQDate) parse(XQType.DATE); } }
        public override XQDateTime ValueAsDateTime { get { return (XQDateTime) parse(XQType.DATE_TIME); } }
        /// <summary>
        /// A 'T' after the first character selects dateTime parsing, otherwise date; a leading 'T'
        /// does not count.
        /// </summary>
        public override XQDateTimeBase ValueAsMoment { get { return parse(value.IndexOf('T') > 0 ? XQType.DATE_TIME : XQType.DATE); } }
        public override XQDuration Duration
        {
            // Only a value whose own type has code Q_ANYDOUBLE is cast to xs:duration; any other
            // value uses the base class result.
            get { return itemType.quickCode() == XQItemType.Q_ANYDOUBLE ? XQType.DURATION.cast(this).Duration : base.Duration; }
        }

        private XQDateTimeBase parse(XQItemType type)
        {
            return type.cast(this).ValueAsMoment;
        }

        public override bool Equals(object that)
        {
            // The item type is not compared, so two values of different string-like types with
            // equal text are equal.
            return that is SingleString && ((SingleString) that).value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            // Nodes are given the Q_ANYDOUBLE code, so they compare by their string value.
            int code = that.IsNode ? XQItemType.Q_ANYDOUBLE : that.ItemType.quickCode();
            if (code == XQItemType.Q_STRING || code == XQItemType.Q_ANYDOUBLE || code == XQItemType.Q_ANYURI)
                return StringValue.compare(value, that.ValueAsString, context == null ? null : context.getCollator());
            if (itemType.quickCode() == XQItemType.Q_ANYDOUBLE && (flags & XQItemCompareType.COMPAR_VALUE) == 0)
                return compareNumbers(ValueAsDouble, that, context, flags);
            return INCOMPARABLE;
        }
    }
}
