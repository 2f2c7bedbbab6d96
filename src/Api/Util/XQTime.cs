/*
 * xs:time values placed on the fixed day 1972-12-31, so times with different zones are compared as
 * instants on that day.
 */
using System;
using System.Text.RegularExpressions;

namespace System.Qizx.Api.Util
{
    /// <summary>xs:time value (on the reference day 1972-12-31).</summary>
    public class XQTime : XQDateTimeBase
    {
        /// <summary>
        /// Exactly two digits each for hours, minutes and seconds, with an optional seconds
        /// fraction; group 4 is the zone.
        /// </summary>
        private static readonly Regex LEX = new Regex(@"^([0-9][0-9]):([0-9][0-9]):([0-9][0-9](?:\.[0-9]+)?)" + ZONE);

        /// <summary>milliseconds, timezone in minutes, hasTimeZone (1 = present, 0 = absent).</summary>
        public XQTime(int hour, int minute, int second, int milliseconds, int tzMinutes, int hasTimeZone)
            : this(hour, minute, second + milliseconds / 1000.0, tzMinutes, hasTimeZone != 0)
        {
        }

        public XQTime(int hour, int minute, double second, int tzMinutes, bool hasTz)
        {
            init(1972, 12, 31, hour, minute, second, tzMinutes, hasTz);
        }

        public static XQTime parseTime(string s)
        {
            Match m = Parse(LEX, s, "time");
            bool hasTz;
            int z = Zone(m.Groups[4].Value, out hasTz);
            return new XQTime(Int(m, 1), Int(m, 2), Seconds(m, 3), z, hasTz);
        }

        public override string ToString()
        {
            // Prints without a date, e.g. hour 8, minute 5, second 3.5 and offset 60 give
            // 08:05:03.5+01:00.
            return TimePart() + ZonePart();
        }
    }
}
