/*
 * Holds a date or time value together with the item type given by the caller, which is not checked
 * against the value. The dateTime factory fixes the type to xs:dateTime.
 */
using System.Qizx.Api.Util;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>A date, time, dateTime (or g*) value.</summary>
    [Serializable]
    public class SingleMoment : MomentValue
    {
        private readonly XQDateTimeBase value;

        public SingleMoment(XQDateTimeBase value, XQItemType type)
        {
            this.value = value;
            itemType = type;
        }

        public static XQValue dateTime(XQDateTime value)
        {
            return new SingleMoment(value, XQType.DATE_TIME);
        }

        public override XQDateTimeBase Value { get { return value; } }
    }
}
