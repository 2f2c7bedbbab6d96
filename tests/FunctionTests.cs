/*
 * Exercises built-in XQuery functions by building a call over literal arguments with Eval.Call and
 * reading the result as one typed item, a list of strings, or the error code reported by
 * Eval.Code. Small helpers build typed literals: single doubles and decimals, string and integer
 * sequences, and an empty sequence typed as optional atomic. Cases cover boolean negation, string
 * length and whitespace normalization with and without a focus, rounding of each numeric type, the
 * avg and max aggregates, untyped input, and collation arguments for max and index-of.
 */
using System.Qizx.Api.Util;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Fn;
using System.Qizx.XQuery.Op;
using Xunit;

namespace SystemQizx.Tests
{
    public class FunctionTests
    {
        /// <summary>
        /// Standard codepoint collation URI, comparing strings by Unicode code points only.
        /// </summary>
        const string CP = "http://www.w3.org/2005/xpath-functions/collation/codepoint";
        static Lit Dbl(double d) { return new Lit(new SingleDouble(d), XQType.DOUBLE); }
        static Lit Dec(decimal d) { return new Lit(new SingleDecimal(d), XQType.DECIMAL); }
        static Lit Empty() { return Lit.Seq(XQType.ATOM.opt); }
        static Lit Strs(params string[] s)
        {
            return Lit.Seq(XQType.STRING.star, System.Array.ConvertAll(s, x => (XQItem) new SingleString(x)));
        }
        static Lit Ints(params long[] v)
        {
            return Lit.Seq(XQType.INTEGER.star, System.Array.ConvertAll(v, x => (XQItem) new SingleInteger(x)));
        }
        /// <summary>
        /// Checks the first Next, so it asserts the value has no items at all.
        /// </summary>
        static void IsEmpty(XQValue v) { Assert.False(v.Next()); }

        [Fact]
        public void TrueAndNot()
        {
            Assert.True(Eval.One(Eval.Call(new True()), XQItemType.Q_BOOLEAN).ValueAsBoolean);
            // The empty sequence has boolean value false, so not gives true; the empty string
            // behaves the same, while the integer 1 counts as true.
            Assert.Equal(new[] { "true" }, Eval.Strings(Eval.Call(new Not(), Empty())));
            Assert.Equal(new[] { "false" }, Eval.Strings(Eval.Call(new Not(), Lit.Int(1))));
            Assert.Equal(new[] { "true" }, Eval.Strings(Eval.Call(new Not(), Lit.Str(""))));
        }

        [Fact]
        public void StringLengthOfArgumentOrFocus()
        {
            // The é counts as one character, giving 5.
            Assert.Equal(5, Eval.One(Eval.Call(new StringLength(), Lit.Str("héllo")), XQItemType.Q_INTEGER).ValueAsInteger);
            Assert.Equal(0, Eval.One(Eval.Call(new StringLength(), Empty()), XQItemType.Q_INTEGER).ValueAsInteger);
            // With no argument the function reads the focus item; with neither argument nor focus
            // the next call fails with XPDY0002.
            Assert.Equal(new[] { "3" }, Eval.Strings(Eval.Call(new StringLength(), new Focus(new SingleString("abc")))));
            Assert.Equal("XPDY0002", Eval.Code(() => Eval.Call(new StringLength())));
        }

        [Fact]
        public void NormalizeSpaceOfArgumentOrFocus()
        {
            Assert.Equal(new[] { "a b" }, Eval.Strings(Eval.Call(new NormalizeSpace(), Lit.Str("  a \n  b  "))));
            // U+00A0 is not XML whitespace, so it stays inside while the trailing space is cut.
            Assert.Equal(new[] { "a\u00A0b" }, Eval.Strings(Eval.Call(new NormalizeSpace(), Lit.Str("a\u00A0b "))));
            Assert.Equal(new[] { "" }, Eval.Strings(Eval.Call(new NormalizeSpace(), Empty())));
            Assert.Equal(new[] { "x y" }, Eval.Strings(Eval.Call(new NormalizeSpace(), new Focus(new SingleString("\tx  y ")))));
            Assert.Equal("XPDY0002", Eval.Code(() => Eval.Call(new NormalizeSpace())));
        }

        [Fact]
        public void RoundHalvesTowardsPositiveInfinity()
        {
            // Halves go up: 2.5 becomes 3 but -2.5 becomes -2.
            Assert.Equal(3.0, Eval.One(Eval.Call(new Round(), Dbl(2.5)), XQItemType.Q_DOUBLE).ValueAsDouble);
            Assert.Equal(-2.0, Eval.One(Eval.Call(new Round(), Dbl(-2.5)), XQItemType.Q_DOUBLE).ValueAsDouble);
            Assert.Equal(2.0, Eval.One(Eval.Call(new Round(), Dbl(2.4e0)), XQItemType.Q_DOUBLE).ValueAsDouble);
            // The largest double below 0.5: adding 0.5 and flooring would round it up to 1, yet
            // the result must be 0.
            Assert.Equal(0.0, Eval.One(Eval.Call(new Round(), Dbl(0.49999999999999994)), XQItemType.Q_DOUBLE).ValueAsDouble);
            // -0.5 rounds to negative zero, which double.IsNegative detects though it equals 0.
            Assert.True(double.IsNegative(Eval.One(Eval.Call(new Round(), Dbl(-0.5)), XQItemType.Q_DOUBLE).ValueAsDouble));
            // This is 2^52 + 1, where doubles are 1 apart, so adding 0.5 would round to 2^52 + 2;
            // the value must come back unchanged.
            Assert.Equal(4503599627370497.0, Eval.One(Eval.Call(new Round(), Dbl(4503599627370497.0)), XQItemType.Q_DOUBLE).ValueAsDouble);
            // Float input keeps float type under the same half-up rule: 4.5 to 5, -4.5 to -4.
            Assert.Equal(5f, Eval.One(Eval.Call(new Round(), new Lit(new SingleFloat(4.5f), XQType.FLOAT)), XQItemType.Q_FLOAT).ValueAsFloat);
            Assert.Equal(-4f, Eval.One(Eval.Call(new Round(), new Lit(new SingleFloat(-4.5f), XQType.FLOAT)), XQItemType.Q_FLOAT).ValueAsFloat);
            Assert.Equal(2m, Eval.One(Eval.Call(new Round(), Dec(1.5m)), XQItemType.Q_DECIMAL).ValueAsDecimal);
            Assert.Equal(-2m, Eval.One(Eval.Call(new Round(), Dec(-2.5m)), XQItemType.Q_DECIMAL).ValueAsDecimal);
            // An integer argument comes back as an integer.
            Assert.Equal(7, Eval.One(Eval.Call(new Round(), Lit.Int(7)), XQItemType.Q_INTEGER).ValueAsInteger);
            IsEmpty(Eval.Call(new Round(), Empty()));
            Assert.Equal("XPTY0004", Eval.Code(() => Eval.Call(new Round(), Lit.Str("x"))));
        }

        [Fact]
        public void AvgKeepsTheWidestType()
        {
            // The average of integers is a decimal: 10 / 4 = 2.5.
            Assert.Equal(2.5m, Eval.One(Eval.Call(new Avg(), Ints(1, 2, 3, 4)), XQItemType.Q_DECIMAL).ValueAsDecimal);
            var mixed = Lit.Seq(XQType.ATOM.star, new SingleInteger(1), new SingleDouble(2e0));
            // One double promotes the whole average to double.
            Assert.Equal(1.5, Eval.One(Eval.Call(new Avg(), mixed), XQItemType.Q_DOUBLE).ValueAsDouble);
            var ym = Lit.Seq(XQType.YEAR_MONTH_DURATION.star, new SingleDuration(XQDuration.parseDuration("P1Y")),
                             new SingleDuration(XQDuration.parseDuration("P2Y")));
            // 12 and 24 months average to 18, shown as P1Y6M.
            Assert.Equal("P1Y6M", Eval.One(Eval.Call(new Avg(), ym), XQItemType.Q_YEARMONTHDURATION).ValueAsString);
            ym = Lit.Seq(XQType.YEAR_MONTH_DURATION.star, new SingleDuration(XQDuration.parseDuration("P1M")),
                         new SingleDuration(XQDuration.parseDuration("P4M")));
            // 1 and 4 months average to 2.5, which comes out as P3M.
            Assert.Equal("P3M", Eval.One(Eval.Call(new Avg(), ym), XQItemType.Q_YEARMONTHDURATION).ValueAsString);
            IsEmpty(Eval.Call(new Avg(), Empty()));
            // An integer and a string have no common type, hence XPTY0004.
            var bad = Lit.Seq(XQType.ATOM.star, new SingleInteger(1), new SingleString("a"));
            Assert.Equal("XPTY0004", Eval.Code(() => Eval.Call(new Avg(), bad)));
        }

        [Fact]
        public void MaxOfNumbersStringsAndDates()
        {
            Assert.Equal(3, Eval.One(Eval.Call(new Max(), Ints(3, 1, 2)), XQItemType.Q_INTEGER).ValueAsInteger);
            Assert.Equal("b", Eval.One(Eval.Call(new Max(), Strs("b", "a")), XQItemType.Q_STRING).ValueAsString);
            var mixed = Lit.Seq(XQType.ATOM.star, new SingleInteger(1), new SingleDouble(2.5e0));
            Assert.Equal(2.5, Eval.One(Eval.Call(new Max(), mixed), XQItemType.Q_DOUBLE).ValueAsDouble);
            // Dates compare in calendar order, so 2024-12-31 wins.
            var dates = Lit.Seq(XQType.DATE.star, new SingleMoment(XQDate.parseDate("2024-03-01"), XQType.DATE),
                                new SingleMoment(XQDate.parseDate("2024-12-31"), XQType.DATE),
                                new SingleMoment(XQDate.parseDate("2023-12-31"), XQType.DATE));
            Assert.Equal("2024-12-31", Eval.One(Eval.Call(new Max(), dates), XQItemType.Q_DATE).ValueAsString);
            IsEmpty(Eval.Call(new Max(), Empty()));
            var bad = Lit.Seq(XQType.ATOM.star, new SingleInteger(1), new SingleString("a"));
            Assert.Equal("XPTY0004", Eval.Code(() => Eval.Call(new Max(), bad)));
        }

        [Fact]
        public void UntypedAtomicIsTakenAsDouble()
        {
            static Lit U(params string[] s)
            {
                return Lit.Seq(XQType.UNTYPED_ATOMIC.star, System.Array.ConvertAll(s, x => (XQItem) new SingleString(x, XQType.UNTYPED_ATOMIC)));
            }
            // Untyped values are cast to double, so even round returns a double here.
            Assert.Equal(3.0, Eval.One(Eval.Call(new Round(), U("2.5")), XQItemType.Q_DOUBLE).ValueAsDouble);
            Assert.Equal(2.5, Eval.One(Eval.Call(new Avg(), U("1", "4")), XQItemType.Q_DOUBLE).ValueAsDouble);
            // As doubles 10 beats 3; compared as strings "3" would win.
            Assert.Equal(10.0, Eval.One(Eval.Call(new Max(), U("3", "10")), XQItemType.Q_DOUBLE).ValueAsDouble);
        }

        [Fact]
        public void MaxWithCollation()
        {
            // codepoints: 'ä' (U+00E4) > 'z'; German puts 'ä' with 'a', Swedish after 'z'
            Assert.Equal(new[] { "ä" }, Eval.Strings(Eval.Call(new Max(), Strs("z", "ä"), Lit.Str(CP))));
            // "de" names a culture collation in which z is the largest.
            Assert.Equal(new[] { "z" }, Eval.Strings(Eval.Call(new Max(), Strs("z", "ä"), Lit.Str("de"))));
            // The language may also come from a lang query parameter on a collation URI.
            Assert.Equal(new[] { "ä" }, Eval.Strings(Eval.Call(new Max(), Strs("z", "ä"), Lit.Str("http://x.org/collation?lang=sv"))));
            // An unrecognized collation URI raises FOCH0002.
            Assert.Equal("FOCH0002", Eval.Code(() => Eval.Call(new Max(), Strs("a"), Lit.Str("http://x.org/no-such-collation"))));
        }

        [Fact]
        public void IndexOfPositions()
        {
            // Positions are 1-based: 10 sits at 1 and 3.
            Assert.Equal(new[] { "1", "3" }, Eval.Strings(Eval.Call(new IndexOf(), Ints(10, 20, 10), Lit.Int(10))));
            // No match yields the empty sequence.
            IsEmpty(Eval.Call(new IndexOf(), Strs("a", "b"), Lit.Str("c")));
            // a soft hyphen is ignored by a culture collation, not by codepoints
            Assert.Equal(new[] { "2" }, Eval.Strings(Eval.Call(new IndexOf(), Strs("x", "a\u00ADb"), Lit.Str("ab"), Lit.Str("de"))));
            IsEmpty(Eval.Call(new IndexOf(), Strs("x", "a\u00ADb"), Lit.Str("ab"), Lit.Str(CP)));
            // For index-of too, an unknown collation is FOCH0002.
            Assert.Equal("FOCH0002", Eval.Code(() => Eval.Call(new IndexOf(), Strs("a"), Lit.Str("a"), Lit.Str("urn:bogus"))));
        }
    }
}
