/*
 * Supplies the numeric, string, equality, hashing and ordering behaviour shared by duration items,
 * all built from the XQDuration that each subclass returns from Value. ValueAsDouble picks the
 * unit from the item type. The decimal, float and integer forms are then cut down from that
 * double. Comparison accepts any item that can yield a Duration, but order comparisons reject
 * mixed types and plain xs:duration.
 */
using System.Qizx.Api.Util;

namespace System.Qizx.XQuery.Dt
{
    /**
     * Abstract class to simplify implementation of duration items.
     */
    public abstract class DurationValue : BaseValue
    {
        public override XQItem Item {
            get { return this; }
        }
        public abstract XQDuration Value { get; }

        public override double ValueAsDouble {
            get {
                XQDuration val = this.Value;
                // The unit depends on the item type: a year-month duration of 1 year 2 months
                // gives 14 (months), and a day-time duration of 1 minute 30 seconds gives 90
                // (seconds). Any other duration type falls back to the base conversion.
                switch (this.ItemType.quickCode()) {
                case XQItemType.Q_YEARMONTHDURATION:
                    return val.TotalMonths;
                case XQItemType.Q_DAYTIMEDURATION:
                    return val.TotalSeconds;
                default:
                    return base.ValueAsDouble;
                }
            }
        }

        public override decimal ValueAsDecimal {
            get {
                // Truncates toward zero at thousandths through a long, so 1.2345 becomes 1234 and
                // then the decimal 1.234.
                long thousandths = (long) (this.ValueAsDouble * 1000);
                return new decimal(thousandths) / 1000;
            }
        }
        public override float ValueAsFloat {
            get { return (float) this.ValueAsDouble; }
        }
        public override long ValueAsInteger {
            get { return (long) this.ValueAsDouble; }
        }
        public override string ValueAsString {
            get { return this.Value.ToString(); }
        }
        public override XQDuration Duration {
            get { return Value; }
        }

        //----------------------------------------
        public override bool Equals(object/*XQItem*/ that)
        {
            // Only the durations are compared, so any two DurationValue instances holding equal
            // XQDuration values are equal. GetHashCode hashes the same value, which keeps hashing
            // consistent with Equals.
            if (!(that is DurationValue))
                return false;
            return Value.Equals(((DurationValue) that).Value);
        }
        //----------------------------------------

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        //----------------------------------------
        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            XQItemType thisType = this.ItemType, thatType = that.ItemType;
            // For order comparisons both items must have the same type, and that type must not be
            // plain xs:duration; otherwise INCOMPARABLE is returned. Equality comparisons skip
            // this check.
            if ((flags & XQItemCompareType.COMPAR_ORDER) != 0)
                if (thisType != thatType || thisType == XQType.DURATION)
                    return BaseValue.INCOMPARABLE;
            XQDuration thisValue = this.Value, thatValue;
            // An item that cannot give a Duration throws XQTypeException, which is turned into
            // INCOMPARABLE rather than propagated.
            try {
                thatValue = that.Duration;
            } catch (XQTypeException) {
                return BaseValue.INCOMPARABLE;
            }
            return thisValue.compareTo(thatValue);
        }
    }
}
