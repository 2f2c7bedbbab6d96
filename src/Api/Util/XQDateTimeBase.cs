/*
 * Storage, validation, parsing helpers, ordering and formatting shared by the date and time types.
 * A subclass matches its Regex through Parse, turns the groups into numbers with Int, Seconds and
 * Zone, and passes every field to init, which stores and then checks them. Fields a type lacks
 * keep the defaults 1972-12-31 00:00:00. Comparison and hashing map a value to seconds since
 * 1970-01-01 UTC, so two values in different zones that denote the same instant compare equal.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Qizx.Api.Util
{
    /// <summary>Common base of xs:date, xs:time and xs:dateTime values. A time lies on 1972-12-31.</summary>
    public abstract class XQDateTimeBase
    {
        protected static readonly CultureInfo CI = CultureInfo.InvariantCulture;
        private static readonly int[] MONTH_DAYS = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
        /// <summary>
        /// Appended to each subclass pattern: an optional "Z" or ±hh:mm, then \z, so anything
        /// trailing, even a newline, fails the match.
        /// </summary>
        protected const string ZONE = @"(Z|[+-][0-9][0-9]:[0-9][0-9])?\z";

        protected int year = 1972, month = 12, day = 31, hour, minute, tz;
        protected double second;
        protected bool hasTz;

        public virtual int Year { get { return year; } }
        public virtual int Month { get { return month; } }
        public virtual int Day { get { return day; } }
        public virtual int Hour { get { return hour; } }
        public virtual int Minute { get { return minute; } }
        public virtual double Second { get { return second; } }
        public virtual bool HasTimeZone { get { return hasTz; } }
        /// <summary>Timezone offset in minutes (0 when absent).</summary>
        public virtual int TimeZone { get { return tz; } }

        protected void init(int year, int month, int day, int hour, int minute, double second, int tz, bool hasTz)
        {
            this.year = year; this.month = month; this.day = day;
            this.hour = hour; this.minute = minute; this.second = second;
            // Without a zone the stored offset is forced to 0, whatever was passed in.
            this.tz = hasTz ? tz : 0; this.hasTz = hasTz;
            if (month < 1 || month > 12) throw Invalid("month " + month);
            if (day < 1 || day > DaysInMonth(year, month)) throw Invalid("day " + day + " of month " + month);
            if (hour < 0 || hour > 23) throw Invalid("hour " + hour);
            if (minute < 0 || minute > 59) throw Invalid("minute " + minute);
            // Written as a negated range test so that NaN seconds fail too.
            if (!(second >= 0 && second < 60)) throw Invalid("seconds " + second);
            // Offsets beyond ±14 hours (840 minutes) are rejected.
            if (Math.Abs(this.tz) > 14 * 60) throw Invalid("timezone " + tz);
        }

        private static int DaysInMonth(int y, int m)
        {
            // Gregorian leap rule: 2000 and 2024 give February 29 days, and 1900 gives 28.
            return m == 2 && ((y % 4 == 0 && y % 100 != 0) || y % 400 == 0) ? 29 : MONTH_DAYS[m - 1];
        }

        protected static XQDateTimeException Invalid(string what)
        {
            return new XQDateTimeException("invalid " + what);
        }

        protected static Match Parse(Regex r, string s, string type)
        {
            Match m = s == null ? null : r.Match(s);
            if (m == null || !m.Success)
                throw new XQDateTimeException("invalid " + type + " value '" + s + "'");
            return m;
        }

        protected static int Int(Match m, int group)
        {
            // AllowLeadingSign admits the minus of a negative year such as -0044.
            return int.Parse(m.Groups[group].Value, NumberStyles.AllowLeadingSign, CI);
        }

        protected static double Seconds(Match m, int group)
        {
            return double.Parse(m.Groups[group].Value, NumberStyles.AllowDecimalPoint, CI);
        }

        /// <summary>Zone group value ("", "Z", "+hh:mm") to minutes; hasTz tells if present.</summary>
        protected static int Zone(string z, out bool hasTz)
        {
            hasTz = z.Length > 0;
            if (!hasTz || z == "Z")
                return 0;
            // In "+05:30" the hours start at index 1 and the minutes at index 4, giving 330 (or
            // -330 for "-05:30"). "+14:01" gives 841 and is rejected.
            int mi = int.Parse(z.Substring(4, 2), CI), mn = int.Parse(z.Substring(1, 2), CI) * 60 + mi;
            if (mn > 14 * 60 || mi > 59)
                throw Invalid("timezone " + z);
            return z[0] == '-' ? -mn : mn;
        }

        private static long DaysFromEpoch(int y, int m, int d)
        {
            // Counts days from 1970-01-01 with years starting in March, so the leap day falls
            // last, and 400-year eras of 146097 days handle negative years. For 1970-01-01:
            // y=1969, era 4, yoe 369, doy 306, result 0.
            y -= m <= 2 ? 1 : 0;
            long era = (y >= 0 ? y : y - 399) / 400;
            long yoe = y - era * 400;
            long doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
            return era * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + doy - 719468;
        }

        /// <summary>Seconds since 1970-01-01T00:00Z; a value without timezone takes implicitTz (minutes).</summary>
        private double SecondsSinceEpoch(int implicitTz)
        {
            // Subtracting the offset converts local time to UTC, so 10:00+02:00 counts as 08:00Z.
            return DaysFromEpoch(year, month, day) * 86400.0 + hour * 3600 + minute * 60 + second
                   - (hasTz ? tz : implicitTz) * 60;
        }

        public virtual int CompareTo(XQDateTimeBase that, int implicitTz)
        {
            // implicitTz is the zone assumed for a side that has none, and it applies to both
            // operands.
            return SecondsSinceEpoch(implicitTz).CompareTo(that.SecondsSinceEpoch(implicitTz));
        }

        public virtual int CompareTo(XQDateTimeBase that)
        {
            return CompareTo(that, 0);
        }

        public override bool Equals(object o)
        {
            XQDateTimeBase that = o as XQDateTimeBase;
            // The runtime types must match, so a date never equals a dateTime at the same instant.
            return that != null && that.GetType() == GetType() && CompareTo(that) == 0;
        }

        public override int GetHashCode()
        {
            return SecondsSinceEpoch(0).GetHashCode();
        }

        protected string DatePart()
        {
            // A negative year keeps its minus and at least four digits, e.g. -0044.
            return (year < 0 ? "-" : "") + Math.Abs(year).ToString("0000", CI) + "-"
                   + month.ToString("00", CI) + "-" + day.ToString("00", CI);
        }

        protected string TimePart()
        {
            // Seconds print as two digits with up to nine fraction digits, e.g. 5.25 gives 05.25.
            return hour.ToString("00", CI) + ":" + minute.ToString("00", CI) + ":"
                   + second.ToString("00.#########", CI);
        }

        protected string ZonePart()
        {
            if (!hasTz)
                return "";
            // A zero offset prints as Z and others as ±hh:mm, e.g. -330 gives -05:30.
            if (tz == 0)
                return "Z";
            int a = Math.Abs(tz);
            return (tz < 0 ? "-" : "+") + (a / 60).ToString("00", CI) + ":" + (a % 60).ToString("00", CI);
        }
    }
}
