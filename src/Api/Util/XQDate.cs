/*
 * xs:date values. parseDate matches year, month, day and an optional zone, and the base class
 * validates and formats them with the time left at midnight.
 */
using System;
using System.Text.RegularExpressions;

namespace System.Qizx.Api.Util
{
    /// <summary>xs:date value.</summary>
    public class XQDate : XQDateTimeBase
    {
        private static readonly Regex LEX = new Regex(@"^(-?[0-9]{4,9})-([0-9][0-9])-([0-9][0-9])" + ZONE);

        public XQDate(int year, int month, int day, int tzMinutes, bool hasTz)
        {
            init(year, month, day, 0, 0, 0, tzMinutes, hasTz);
        }

        public static XQDate parseDate(string s)
        {
            Match m = Parse(LEX, s, "date");
            bool hasTz;
            // Group 4 is the optional zone; when it is absent the offset is 0 minutes and hasTz is
            // false.
            int z = Zone(m.Groups[4].Value, out hasTz);
            return new XQDate(Int(m, 1), Int(m, 2), Int(m, 3), z, hasTz);
        }

        public override string ToString()
        {
            return DatePart() + ZonePart();
        }
    }
}
