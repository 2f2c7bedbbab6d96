/*
 * xUnit tests for utility and value classes: weighted task progress, block byte buffers, prefix
 * patterns, charset lookup, attribute lookup, log level names, word sieve copies, float sequences,
 * and the conversion and comparison rules of integer, duration and ID values. Small nested classes
 * at the top supply the handler, subclasses and attribute that these tests need.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Api.Util.Indexing;
using System.Qizx.Util;
using System.Qizx.Util.Basic;
using System.Qizx.Util.IO;
using System.Qizx.Util.Logging;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Dt;
using Xunit;

namespace SystemQizx.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// Keeps every progressDone value in call order, so a test can check both which reports
        /// arrived and their order.
        /// </summary>
        class Recorder : ProgressHandler
        {
            public List<double> Got = new List<double>();
            public void progressDone(double done) { Got.Add(done); }
        }

        class PrefixPattern : StringPattern
        {
            /// <summary>
            /// The second base argument is the length before the first '*', or the whole length
            /// when there is none: for "ab*" it is 2, and the test below expects getPattern and
            /// fixedPrefix to give "ab".
            /// </summary>
            public PrefixPattern(string p) : base(p.ToCharArray(), p.IndexOf('*') < 0 ? p.Length : p.IndexOf('*')) { }
            public override int match(char[] s)
            {
                // MATCH when the input starts with the pattern, BEYOND when it sorts ordinally
                // after it, NOMATCH otherwise: "abc" matches, "b" is beyond "ab", and "a" sorts
                // before it.
                string t = new string(s), p = new string(_pattern);
                return t.StartsWith(p, StringComparison.Ordinal) ? MATCH
                    : string.CompareOrdinal(t, p) > 0 ? BEYOND : NOMATCH;
            }
        }

        /// <summary>
        /// Inherited = true lets a lookup with inherit set to true find the attribute on
        /// DerivedMarked.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = true)]
        class MarkAttribute : Attribute { public string V; public MarkAttribute(string v) { V = v; } }
        [Mark("base")] class Marked { }
        class DerivedMarked : Marked { }

        /// <summary>
        /// Adds nothing, so the copy test can check that copy() keeps the runtime class of a
        /// subclass.
        /// </summary>
        class MySieve : DefaultWordSieve { }

        [Fact]
        public void TaskProgressReportsGlobalDoneUpTheChain()
        {
            var h = new Recorder();
            var root = new TaskProgress("all", null) { ProgressHandler = h };
            // Weights multiply down the chain: a1 counts for 0.5 of a, which counts for 0.5 of
            // root, so a1.globalDone(1) gives 0.25.
            var a = new TaskProgress("a", root, 0.5);
            var a1 = new TaskProgress("a1", a, 0.5);
            var a2 = new TaskProgress("a2", a, 0.5);
            Assert.Equal(0.25, a1.globalDone(1));
            a1.complete();
            Assert.Equal(0.5, a.done);
            Assert.Equal(0.25, root.done);
            // a2 at half done adds 0.5 × 0.5 × 0.5 = 0.125 to the 0.25 already reached, giving
            // 0.375.
            a2.globalDone(0.5);
            // The handler set on root received exactly two reports, 0.25 and then 0.375.
            Assert.Equal(new[] { 0.25, 0.375 }, h.Got);
            a2.complete();
            // Sibling b carries root's other 0.5 weight, so completing it brings root to 1.0.
            new TaskProgress("b", root, 0.5).complete();
            Assert.Equal(1.0, root.done);
        }

        [Fact]
        public void CoreByteInputReadsBlocksBackInOrder()
        {
            var o = new CoreByteOutput(4);
            for (int i = 0; i < 10; i++)
                o.putByte(i * 25);
            var input = new CoreByteInput(o);
            for (int i = 0; i < 10; i++)
                Assert.Equal(i * 25, input.read());
            Assert.Equal(-1, input.read());

            var s = new CoreByteInput();
            for (int b = 0; b < 6; b++) // more blocks than the initial 4, one empty
                s.store(new sbyte[] { (sbyte) b, (sbyte) (b + 10), 99 }, b == 3 ? 0 : 2);
            // Block 3 is skipped because it was stored with length 0.
            foreach (int b in new[] { 0, 1, 2, 4, 5 }) {
                Assert.Equal(b, s.read());
                Assert.Equal(b + 10, s.read());
            }
            Assert.Equal(-1, s.read());
        }

        [Fact]
        public void StringPatternSubclassMatches()
        {
            var p = new PrefixPattern("ab*");
            Assert.Equal("ab", new string(p.getPattern()));
            Assert.Equal("ab", new string(p.fixedPrefix()));
            Assert.True(p.matches("abc"));
            Assert.False(p.matches("a"));
            Assert.False(p.matches("b".ToCharArray()));
            Assert.Equal(StringPattern.BEYOND, p.match("b".ToCharArray()));
            Assert.False(p.singleMatch());
            Assert.Equal("PrefixPattern(ab)", p.ToString());
        }

        [Fact]
        public void CharsetFindsKnownEncodingsElseUtf8()
        {
            Assert.Equal("iso-8859-1", Charset.forName("ISO-8859-1").WebName);
            Assert.Equal("us-ascii", Charset.forName("US-ASCII").WebName);
            Assert.Equal("utf-16", Charset.forName("UTF-16").WebName);
            // An unknown name does not fail: it falls back to the very same Encoding.UTF8
            // instance.
            Assert.Same(Encoding.UTF8, Charset.forName("no-such-charset"));
        }

        [Fact]
        public void TypeExtensionsFindAttributes()
        {
            Assert.Equal("base", typeof(Marked).GetCustomAttribute<MarkAttribute>(false).V);
            // A derived class sees the base class attribute only when inherit is true.
            Assert.Equal("base", typeof(DerivedMarked).GetCustomAttribute<MarkAttribute>(true).V);
            Assert.Null(typeof(DerivedMarked).GetCustomAttribute<MarkAttribute>(false));
            MarkAttribute[] all = typeof(DerivedMarked).GetCustomAttributes<MarkAttribute>(true);
            Assert.Single(all);
            Assert.Empty(typeof(MySieve).GetCustomAttributes<MarkAttribute>(true));
        }

        [Fact]
        public void LogLevelsShowTheirNames()
        {
            // string.Join calls ToString on each level, so this checks each level's display name.
            Assert.Equal("FATAL ERROR WARNING INFO DEBUG INHERITED", string.Join(" ", new object[] {
                Log_Fields.FATAL, Log_Fields.ERROR, Log_Fields.WARNING, Log_Fields.INFO, Log_Fields.DEBUG, Log_Fields.INHERITED }));
        }

        [Fact]
        public void WordSieveCopyKeepsClass()
        {
            var s = new MySieve();
            WordSieve c = s.copy();
            Assert.IsType<MySieve>(c);
            Assert.NotSame(s, c);
            Assert.IsType<DefaultWordSieve>(new DefaultWordSieve().copy());
        }

        [Fact]
        public void FloatArraySequenceIteratesIndexesAndExpands()
        {
            // The array holds four floats but the size is 3, so 99f is never part of the sequence.
            var seq = new FloatArraySequence(new float[] { 1.5f, 2f, 3f, 99f }, 3);
            Assert.True(seq.Next());
            Assert.Equal(1.5f, seq.ValueAsFloat);
            // QuickIndex counts from 1: index 3 gives the last item, while 0 and 4 fall outside
            // and give null.
            Assert.Equal(3f, seq.QuickIndex(3).ValueAsFloat);
            Assert.Null(seq.QuickIndex(0));
            Assert.Null(seq.QuickIndex(4));
            // expandFloats works on the BornAgain copy, so seq keeps its own position and its next
            // item is still 2f.
            Assert.Equal(new[] { 1.5f, 2f, 3f }, FloatArraySequence.expandFloats(seq.BornAgain()));
            Assert.True(seq.Next());
            Assert.Equal(2f, seq.ValueAsFloat);
            Assert.True(seq.Next());
            Assert.False(seq.Next());
            var many = new float[11];
            for (int i = 0; i < many.Length; i++)
                many[i] = i / 2f;
            Assert.Equal(many, FloatArraySequence.expandFloats(new FloatArraySequence(many, 11)));
        }

        [Fact]
        public void IntegerValueConvertsAndCompares()
        {
            var ctx = new EvalContext(0);
            // The double comparisons below use this BasicCompContext instead of the EvalContext.
            var bc = new BasicCompContext(null, 0);
            var five = new SingleInteger(5, XQType.SHORT);
            Assert.Equal("5", five.ValueAsString);
            Assert.Equal(5.0, five.ValueAsDouble);
            Assert.True(five.ValueAsBoolean);
            Assert.False(new SingleInteger(0).ValueAsBoolean);
            // The value keeps its declared xs:short type, so Object is a short, yet it equals a
            // plain integer 5 and hashes the same.
            Assert.Equal((short) 5, five.Object);
            Assert.True(five.Equals(new SingleInteger(5)));
            Assert.Equal(five.GetHashCode(), new SingleInteger(5).GetHashCode());
            Assert.False(five.Equals(new SingleString("x")));
            Assert.Equal(-1, five.CompareTo(new SingleInteger(6), ctx, 0));
            // Compares two values one apart at long.MaxValue, where a comparison by subtraction
            // would overflow.
            Assert.Equal(1, new SingleInteger(long.MaxValue).CompareTo(new SingleInteger(long.MaxValue - 1), ctx, 0));
            Assert.Equal(0, five.CompareTo(new SingleDecimal(5m), ctx, 0));
            Assert.Equal(-1, five.CompareTo(new SingleDouble(5.5), bc, 0));
            Assert.Equal(1, five.CompareTo(new SingleDouble(double.NaN), bc, 0)); // NaN orders first
            // When comparing by value, NaN is never equal to 5.
            Assert.NotEqual(0, five.CompareTo(new SingleDouble(double.NaN), bc, XQItemCompareType.COMPAR_VALUE));
            Assert.Equal(BaseValue.INCOMPARABLE, five.CompareTo(new SingleString("5"), ctx, 0));
        }

        [Fact]
        public void DurationValueConvertsAndCompares()
        {
            var ctx = new EvalContext(0);
            var ym = new SingleDuration(XQDuration.parseDuration("P1Y6M"));
            var dt = new SingleDuration(XQDuration.parseDuration("PT1.5S"));
            // P1Y6M is 18 months, so both numeric views give 18, while PT1.5S converts to 1.5
            // seconds.
            Assert.Equal(18.0, ym.ValueAsDouble);
            Assert.Equal(18, ym.ValueAsInteger);
            Assert.Equal(1.5m, dt.ValueAsDecimal);
            Assert.Equal("P1Y6M", ym.ValueAsString);
            // The second XQDuration argument counts seconds (0, 86400 equals P1D below), so (1, 1)
            // mixes a month with a second and has no numeric value.
            Assert.Throws<XQTypeException>(() => new SingleDuration(new XQDuration(1, 1)).ValueAsDouble);
            var ym18 = SingleDuration.newYM(XQDuration.newYearMonth(18));
            Assert.True(ym.Equals(ym18));
            Assert.Equal(ym.GetHashCode(), ym18.GetHashCode());
            Assert.False(ym.Equals(new SingleInteger(18)));
            int order = XQItemCompareType.COMPAR_ORDER;
            // 12 months against 18 months orders as -1.
            Assert.Equal(-1, SingleDuration.newYM(XQDuration.newYearMonth(12)).CompareTo(ym, ctx, order));
            // A year-month duration and a day-time duration cannot be ordered against each other.
            Assert.Equal(BaseValue.INCOMPARABLE, ym.CompareTo(dt, ctx, order));
            // Two durations that mix months and seconds cannot be ordered either.
            Assert.Equal(BaseValue.INCOMPARABLE, new SingleDuration(new XQDuration(1, 1)).CompareTo(
                new SingleDuration(new XQDuration(1, 2)), ctx, order));
            // Without the order flag, an xs:duration of 86400 seconds compares equal to P1D.
            Assert.Equal(0, new SingleDuration(new XQDuration(0, 86400), XQType.DURATION).CompareTo(
                SingleDuration.newDT(XQDuration.parseDuration("P1D")), ctx, 0));
            Assert.Equal(BaseValue.INCOMPARABLE, ym.CompareTo(new SingleString("P1Y6M"), ctx, 0));
            // A plain string is incomparable, but untypedAtomic text is converted to a duration
            // and compares equal.
            Assert.Equal(0, ym.CompareTo(new SingleString("P1Y6M", XQType.UNTYPED_ATOMIC), ctx, 0));
        }

        [Fact]
        public void IDTypeCastsAndCompares()
        {
            var id = new IDType();
            Assert.Equal("xs:ID", id.ToString());
            Assert.True(id.isSubTypeOf(XQType.NCNAME) && id.isSubTypeOf(XQType.STRING));
            // Casting trims the surrounding spaces and gives an item whose type is this same
            // IDType instance.
            XQItem a = id.cast(new SingleString(" a1 "));
            Assert.Equal("a1", a.ValueAsString);
            Assert.Same(id, a.ItemType);
            Assert.True(a.Equals(id.cast(new SingleString("a1"))));
            Assert.Equal(-1, a.CompareTo(id.cast(new SingleString("b")), new EvalContext(0), 0));
            // "1a" starts with a digit, which an NCName does not allow, so the cast fails with
            // FORG0001.
            Assert.Equal("FORG0001", Assert.Throws<EvaluationException>(() => id.cast(new SingleString("1a"))).getErrorCode());
        }
    }
}
