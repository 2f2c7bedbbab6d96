using System;
using System.Text.RegularExpressions;

namespace System.Qizx.Api.Util
{
    /// <summary>xs:gYear, xs:gYearMonth, xs:gMonth, xs:gMonthDay and xs:gDay values. A field that the form
    /// lacks is taken from 1972-12-01, so a lone day lies in December and "--02-29" in a leap year.</summary>
    public class XQGregorian : XQDateTimeBase
    {
        private static readonly string[] FORMS = { "gYear", "gYearMonth", "gMonth", "gMonthDay", "gDay" };
        // groups: year, month, day (empty when the form lacks it), zone
        private static readonly Regex[] LEX = {
            new Regex(@"^(-?[0-9]{4,9})()()" + ZONE),
            new Regex(@"^(-?[0-9]{4,9})-([0-9][0-9])()" + ZONE),
            new Regex(@"^()--([0-9][0-9])()" + ZONE),
            new Regex(@"^()--([0-9][0-9])-([0-9][0-9])" + ZONE),
            new Regex(@"^()()---([0-9][0-9])" + ZONE) };

        private readonly int form;

        private XQGregorian(int form, Match m)
        {
            this.form = form;
            bool hasTz;
            int z = Zone(m.Groups[4].Value, out hasTz);
            init(Field(m, 1, 1972), Field(m, 2, 12), Field(m, 3, 1), 0, 0, 0, z, hasTz);
        }

        private static int Field(Match m, int group, int absent)
        {
            return m.Groups[group].Length == 0 ? absent : Int(m, group);
        }

        /// <summary>Parses s in the form that the type's local name tells, e.g. "gDay".</summary>
        public static XQGregorian parse(string s, string type)
        {
            int form = Array.IndexOf(FORMS, type);
            return new XQGregorian(form, Parse(LEX[form], s, type));
        }

        public override string ToString()
        {
            string d = DatePart(), y = d.Substring(0, d.Length - 6), m = d.Substring(d.Length - 5, 2), day = d.Substring(d.Length - 2);
            string[] text = { y, y + "-" + m, "--" + m, "--" + m + "-" + day, "---" + day };
            return text[form] + ZonePart();
        }
    }
}
