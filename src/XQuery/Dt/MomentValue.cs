/*
 * Shared behaviour for date/time values: subclasses supply Value, and string, object, equality,
 * hashing and ordering all derive from it.
 */
using System.Qizx.Api;
using System.Qizx.Api.Util;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>Base of date/time values.</summary>
    [Serializable]
    public abstract class MomentValue : BaseValue
    {
        public abstract XQDateTimeBase Value { get; }

        public override XQDateTimeBase ValueAsMoment { get { return Value; } }
        public override string ValueAsString { get { return Value.ToString(); } }
        public override object Object { get { return Value; } }

        public override XQDate ValueAsDate
        {
            // Returns Value directly when it is already a date, otherwise casts this value to
            // xs:date and takes the resulting moment.
            get { return Value as XQDate ?? (XQDate) XQType.DATE.cast(this).ValueAsMoment; }
        }

        public override XQDateTime ValueAsDateTime
        {
            get { return Value as XQDateTime ?? (XQDateTime) XQType.DATE_TIME.cast(this).ValueAsMoment; }
        }

        public override bool Equals(object that)
        {
            MomentValue m = that as MomentValue;
            // Both item type and Value must match; hashing uses Value alone, which stays
            // consistent with this.
            return m != null && m.ItemType == ItemType && m.Value.Equals(Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            // Different date/time types don't compare, e.g. a date with a dateTime.
            if (that.ItemType != ItemType)
                return INCOMPARABLE;
            // With a context, its implicit timezone is passed to the comparison; Math.Sign reduces
            // the result to -1, 0 or 1.
            return Math.Sign(context == null ? Value.CompareTo(that.ValueAsMoment)
                                             : Value.CompareTo(that.ValueAsMoment, context.ImplicitTimezone));
        }
    }
}
