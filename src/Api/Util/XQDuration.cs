/*
 * xs:duration values held as total months plus total seconds. The constructor requires both to
 * share a sign and the seconds to stay below 9.2e15 in magnitude. parseDuration folds years into
 * months and days, hours and minutes into seconds. ToString rebuilds the canonical form by
 * splitting those totals again, and ordering compares months before seconds.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Qizx.Api.Util
{
    /// <summary>xs:duration value: a number of months plus a number of seconds, both of the same sign.</summary>
    public class XQDuration
    {
        private static readonly CultureInfo CI = CultureInfo.InvariantCulture;
        private static readonly Regex LEX = new Regex(@"^(-)?P(?:([0-9]+)Y)?(?:([0-9]+)M)?(?:([0-9]+)D)?"
            + @"(?:T(?:([0-9]+)H)?(?:([0-9]+)M)?(?:([0-9]+(?:\.[0-9]*)?|\.[0-9]+)S)?)?\z");
        private const double MAX_SECONDS = 9.2e15;

        private readonly int months;
        private readonly double seconds;

        public XQDuration(int months, double seconds)
        {
            if (double.IsNaN(seconds) || Math.Abs(seconds) >= MAX_SECONDS)
                throw new XQDateTimeException("duration overflow");
            if ((months < 0 && seconds > 0) || (months > 0 && seconds < 0))
                throw new XQDateTimeException("duration with mixed signs");
            this.months = months;
            // A negative zero is stored as plain 0.
            this.seconds = seconds == 0 ? 0 : seconds;
        }

        public static XQDuration newDayTime(double seconds)
        {
            return new XQDuration(0, seconds);
        }

        public static XQDuration newYearMonth(int months)
        {
            return new XQDuration(months, 0);
        }

        public static XQDuration parseDuration(string s)
        {
            string t = s == null ? "" : s.Trim();
            Match m = LEX.Match(t);
            bool any = false, anyTime = false;
            // Groups 2 to 7 are the Y, M, D, H, M and S fields. At least one must be present, and
            // a "T" needs a time field after it, so "P" and "PT" fail while "PT0S" passes.
            for (int g = 2; g <= 7; g++)
                if (m.Groups[g].Success) { any = true; anyTime |= g >= 5; }
            if (!m.Success || !any || (t.IndexOf('T') >= 0 && !anyTime))
                throw new XQDateTimeException("invalid duration value '" + s + "'");
            try {
                // Years fold in as 12 months each, e.g. P1Y2M gives 14. checked turns a long
                // overflow into OverflowException, which the catch below reports as duration
                // overflow.
                long mo = checked(Num(m, 2) * 12 + Num(m, 3));
                // Days, hours and minutes become seconds, and fractional seconds are added, e.g.
                // P1DT2H gives 93600.
                double sec = ((Num(m, 4) * 24.0 + Num(m, 5)) * 60 + Num(m, 6)) * 60
                    + (m.Groups[7].Success ? double.Parse(m.Groups[7].Value, NumberStyles.AllowDecimalPoint, CI) : 0);
                // The month total must fit in an int before the sign is applied.
                if (mo > int.MaxValue)
                    throw new OverflowException();
                int sign = m.Groups[1].Success ? -1 : 1;
                return new XQDuration(sign * (int) mo, sign * sec);
            } catch (OverflowException) {
                throw new XQDateTimeException("duration overflow '" + s + "'");
            }
        }

        private static long Num(Match m, int g)
        {
            return m.Groups[g].Success ? long.Parse(m.Groups[g].Value, CI) : 0;
        }

        public virtual int TotalMonths { get { return months; } }

        public virtual double TotalSeconds { get { return seconds; } }

        public virtual int compareTo(XQDuration that)
        {
            int c = months.CompareTo(that.months);
            // Months decide first, so P1M is greater than P40D even though 40 days is longer; the
            // result is always -1, 0 or 1.
            return Math.Sign(c != 0 ? c : seconds.CompareTo(that.seconds));
        }

        public override bool Equals(object o)
        {
            XQDuration that = o as XQDuration;
            return that != null && months == that.months && seconds == that.seconds;
        }

        public override int GetHashCode()
        {
            return months ^ seconds.GetHashCode();
        }

        public override string ToString()
        {
            // A single leading minus covers the whole value, since both parts share one sign.
            StringBuilder sb = new StringBuilder(months < 0 || seconds < 0 ? "-P" : "P");
            int mo = Math.Abs(months);
            if (mo >= 12) sb.Append((mo / 12).ToString(CI)).Append('Y');
            if (mo % 12 != 0) sb.Append((mo % 12).ToString(CI)).Append('M');
            // Seconds are rounded to 9 decimals and split into days, hours, minutes and seconds.
            // For example, 93600.5 gives 1D, 2H and 0.5S, printed as P1DT2H0.5S.
            decimal s = Math.Round((decimal) Math.Abs(seconds), 9);
            long whole = (long) decimal.Truncate(s);
            long d = whole / 86400, h = whole / 3600 % 24, mi = whole / 60 % 60;
            decimal sec = whole % 60 + (s - whole);
            if (d > 0) sb.Append(d.ToString(CI)).Append('D');
            if (h > 0 || mi > 0 || sec > 0) {
                sb.Append('T');
                if (h > 0) sb.Append(h.ToString(CI)).Append('H');
                if (mi > 0) sb.Append(mi.ToString(CI)).Append('M');
                if (sec > 0) sb.Append(sec.ToString("0.#########", CI)).Append('S');
            }
            // A zero duration leaves only "P", which prints as PT0S.
            return sb[sb.Length - 1] == 'P' ? "PT0S" : sb.ToString();
        }
    }
}
