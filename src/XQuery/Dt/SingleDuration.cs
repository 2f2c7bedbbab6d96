/*
 * Wraps an XQDuration with an item type that is either inferred from which components are zero or
 * fixed by the caller. Inference tests the month count first, so a zero duration becomes
 * dayTimeDuration. newDT and newYM force the day-time or year-month type whatever the value holds.
 */
using System.Qizx.Api.Util;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>A duration value (xs:duration, xs:yearMonthDuration, xs:dayTimeDuration).</summary>
    [Serializable]
    public class SingleDuration : DurationValue
    {
        private readonly XQDuration value;

        /// <summary>The type is inferred: no months -> dayTimeDuration, no seconds -> yearMonthDuration.</summary>
        public SingleDuration(XQDuration value)
            : this(value, value.TotalMonths == 0 ? XQType.DAY_TIME_DURATION
                        : value.TotalSeconds == 0 ? XQType.YEAR_MONTH_DURATION : XQType.DURATION)
        {
        }

        /// <summary>
        /// The given type is stored as is, with no check against the value's components.
        /// </summary>
        public SingleDuration(XQDuration value, XQItemType type)
        {
            this.value = value;
            itemType = type;
        }

        public static XQValue newDT(XQDuration value)
        {
            return new SingleDuration(value, XQType.DAY_TIME_DURATION);
        }

        public static XQValue newYM(XQDuration value)
        {
            return new SingleDuration(value, XQType.YEAR_MONTH_DURATION);
        }

        public override XQDuration Value { get { return value; } }
        public override object Object { get { return value; } }
    }
}
