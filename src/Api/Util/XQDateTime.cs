/*
 * xs:dateTime values, parsed from their lexical form and printed back as date, "T", time and
 * optional zone; the base init checks every field range.
 */
using System;
using System.Text.RegularExpressions;

namespace System.Qizx.Api.Util
{
    /// <summary>xs:dateTime value.</summary>
    public class XQDateTime : XQDateTimeBase
    {
        /// <summary>
        /// Years take 4 to 9 digits with an optional minus, seconds may have a fraction, and group
        /// 7 is the zone.
        /// </summary>
        private static readonly Regex LEX =
            new Regex(@"^(-?[0-9]{4,9})-([0-9][0-9])-([0-9][0-9])T([0-9][0-9]):([0-9][0-9]):([0-9][0-9](?:\.[0-9]+)?)" + ZONE);

        /// <summary>tzSign is -1 or +1.</summary>
        public XQDateTime(int year, int month, int day, int hour, int minute, double second,
                          int tzSign, int tzHours, int tzMinutes)
        {
            // Sign, hours and minutes fold into signed minutes, e.g. -1, 5, 30 gives -330; this
            // constructor always marks the zone present.
            init(year, month, day, hour, minute, second, (tzSign < 0 ? -1 : 1) * (tzHours * 60 + tzMinutes), true);
        }

        public XQDateTime(int year, int month, int day, int hour, int minute, double second,
                          int tzMinutes, bool hasTz)
        {
            init(year, month, day, hour, minute, second, tzMinutes, hasTz);
        }

        public static XQDateTime ParseDateTime(string s)
        {
            Match m = Parse(LEX, s, "dateTime");
            bool hasTz;
            int z = Zone(m.Groups[7].Value, out hasTz);
            return new XQDateTime(Int(m, 1), Int(m, 2), Int(m, 3), Int(m, 4), Int(m, 5), Seconds(m, 6), z, hasTz);
        }

        public override string ToString()
        {
            return DatePart() + "T" + TimePart() + ZonePart();
        }
    }
}
