/*
 * Exercises more built-in XQuery functions: id lookup in a loaded document, codepoint extraction,
 * substring-before under collations, the dateTime, time and integer-subtype constructors, timezone
 * extraction and a timed evaluation extension. Call evaluates a call and collects the strings of
 * the value returned by BornAgain, while InZone evaluates a statically checked call under an
 * EvalContext built with a timezone number. Late is an integer sequence that fails on its third
 * item, showing whether a function consumes its argument fully.
 */
using System.IO;
using System.Qizx.Api;
using System.Qizx.Xdm;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Ext;
using System.Qizx.XQuery.Fn;
using System.Qizx.XQuery.Op;
using System.Xml;
using Xunit;

namespace SystemQizx.Tests
{
    public class FunctionTests2
    {
        const string CP = "http://www.w3.org/2005/xpath-functions/collation/codepoint";
        static Lit Dbl(double d) { return new Lit(new SingleDouble(d), XQType.DOUBLE); }
        static Lit Empty(XQItemType t) { return Lit.Seq(t.opt); }
        /// <summary>
        /// Builds a typed moment by casting the string with the target type.
        /// </summary>
        static Lit Moment(string s, XQItemType t) { return new Lit(t.cast(new SingleString(s)) as XQValue, t); }
        static Lit Node(object n) { return new Lit(new SingleNode((BasicNode) n), XQType.NODE); }
        static string[] S(params string[] s) { return s; }
        static string[] Call(Function f, params Expression[] args) { return Eval.Strings(Eval.Call(f, args).BornAgain()).ToArray(); }
        /// <summary>
        /// Arguments are year, month 2, day 29 and 13:45:30.5, then any extra ones; day 29 is valid
        /// only in a leap year.
        /// </summary>
        static Lit[] Ymd(int y, params Lit[] rest)
        {
            var a = new System.Collections.Generic.List<Lit> { Lit.Int(y), Lit.Int(2), Lit.Int(29), Lit.Int(13), Lit.Int(45), Dbl(30.5) };
            a.AddRange(rest);
            return a.ToArray();
        }
        static XQValue InZone(int tz, Function f, params Expression[] args)
        {
            // The timezone number given to EvalContext becomes the default offset; 90 shows up as
            // +01:30 below.
            return new ModuleContext().staticCheck(f.newCall(args), 0).eval(null, new EvalContext(tz));
        }

        // an integer sequence whose third item fails: shows whether a caller reads a value to its end
        class Late : IntegerValue
        {
            int n;
            public override bool Next()
            {
                // Two items succeed, and the third Next raises FOER0000.
                if (++n > 2) throw new EvaluationException("FOER0000", "late");
                return true;
            }
            public override long getValue() { return n; }
            /// <summary>
            /// A fresh Late restarts its count at zero.
            /// </summary>
            public override XQValue BornAgain() { return new Late(); }
        }

        [Fact]
        public void IdFindsElementsOfTheDocument()
        {
            var d = new XdmDocument();
            d.Load(XmlReader.Create(new StringReader("<r><e xml:id='a'/><f xml:id='b'/><g/></r>")));
            var r = (XdmElement) d.FirstChild;
            XdmNode e = r.FirstChild, f = (XdmNode) e.NextSibling;
            // Matches come back in document order, so e (id "a") precedes f (id "b") though "b" is
            // listed first.
            XQValue v = Eval.Call(new Id(), Lit.Str("b a"), Node(d));
            Assert.True(v.Next()); Assert.Same(e, v.Item.GetNode());
            Assert.True(v.Next()); Assert.Same(f, v.Item.GetNode());
            Assert.False(v.Next());
            // one argument: the focus node's document; an idref list in several strings
            v = Eval.Call(new Id(), new Focus(f), Lit.Seq(XQType.STRING.star, new SingleString("b"), new SingleString(" zz a ")));
            // The unknown token zz is ignored and surrounding spaces split the list, leaving the
            // two elements.
            Assert.Equal(2, Eval.Strings(v).Count);
            Assert.False(Eval.Call(new Id(), Lit.Str("zz"), Node(r)).Next());
            Assert.False(Eval.Call(new Id(), Empty(XQType.STRING), Node(r)).Next());
            // A text node created but never inserted is not in a document, hence FODC0001.
            Assert.Equal("FODC0001", Eval.Code(() => Eval.Call(new Id(), Lit.Str("a"), Node(d.CreateTextNode("t")))));
            // With no node argument and no focus there is no document to search.
            Assert.Equal("XPDY0002", Eval.Code(() => Eval.Call(new Id(), Lit.Str("a"))));
        }

        [Fact]
        public void StringToCodepointsJoinsSurrogates()
        {
            Assert.Equal(233, Eval.One(Eval.Call(new StringToCodepoints(), Lit.Str("é")), XQItemType.Q_INTEGER).ValueAsInteger);
            Assert.Equal(S("104", "233"), Call(new StringToCodepoints(), Lit.Str("hé")));
            // The surrogate pair is joined into the single code point 119070, not two values.
            Assert.Equal(S("97", "119070", "98"), Call(new StringToCodepoints(), Lit.Str("a\uD834\uDD1Eb")));
            Assert.Empty(Call(new StringToCodepoints(), Empty(XQType.STRING)));
            // Both the empty sequence and the empty string give no items.
            Assert.Empty(Call(new StringToCodepoints(), Lit.Str("")));
        }

        [Fact]
        public void SubstringBeforeWithCollations()
        {
            Assert.Equal(S("t"), Call(new SubstringBefore(), Lit.Str("tattoo"), Lit.Str("attoo")));
            // An empty search string matches at the start, so the result is the empty string.
            Assert.Equal(S(""), Call(new SubstringBefore(), Lit.Str("abc"), Lit.Str("")));
            // When the search string is absent, or the input is empty, the result is the empty
            // string rather than an empty sequence.
            Assert.Equal(S(""), Call(new SubstringBefore(), Lit.Str("abc"), Lit.Str("z")));
            Assert.Equal(S(""), Call(new SubstringBefore(), Empty(XQType.STRING), Lit.Str("a")));
            // e + combining acute matches "é" under a culture collation only
            Assert.Equal(S(""), Call(new SubstringBefore(), Lit.Str("cafe\u0301!"), Lit.Str("é"), Lit.Str(CP)));
            // Under the French culture collation the decomposed é matches, leaving "caf" before
            // it.
            Assert.Equal(S("caf"), Call(new SubstringBefore(), Lit.Str("cafe\u0301!"), Lit.Str("é"), Lit.Str("http://x.org/collation?lang=fr")));
            Assert.Equal("FOCH0002", Eval.Code(() => Eval.Call(new SubstringBefore(), Lit.Str("a"), Lit.Str("b"), Lit.Str("http://x.org/nope-nope"))));
        }

        [Fact]
        public void DateTimeFromStringOrParts()
        {
            Assert.Equal(S("2024-01-02T03:04:05Z"), Call(new XS_dateTime(), Lit.Str("2024-01-02T03:04:05Z")));
            // Without a timezone argument the context's 90 minutes appear as +01:30.
            XQItem i = Eval.One(InZone(90, new XS_dateTime(), Ymd(2024)), XQItemType.Q_DATETIME);
            Assert.Equal("2024-02-29T13:45:30.5+01:30", i.ValueAsString);
            // A seventh argument -5 sets the offset in hours, shown as -05:00.
            Assert.Equal(S("2024-02-29T13:45:30.5-05:00"), Eval.Strings(InZone(90, new XS_dateTime(), Ymd(2024, Lit.Int(-5)))).ToArray());
            // 2023 is not a leap year, so 29 February fails; only the presence of an error code is
            // checked.
            Assert.NotNull(Eval.Code(() => Eval.Call(new XS_dateTime(), Ymd(2023))));
            // The string form rejects the same date with FORG0001.
            Assert.Equal("FORG0001", Eval.Code(() => Eval.Call(new XS_dateTime(), Lit.Str("2023-02-29T00:00:00"))));
        }

        [Fact]
        public void TimeFromStringOrParts()
        {
            Assert.Equal(S("13:05:09"), Call(new XS_time(), Lit.Str("13:05:09")));
            Assert.Equal("13:05:09", Eval.One(Eval.Call(new XS_time(), Lit.Int(13), Lit.Int(5), Lit.Int(9)), XQItemType.Q_TIME).ValueAsString);
            // Hour 25 is out of range and fails.
            Assert.NotNull(Eval.Code(() => Eval.Call(new XS_time(), Lit.Int(25), Lit.Int(0), Lit.Int(0))));
            Assert.Equal("FORG0001", Eval.Code(() => Eval.Call(new XS_time(), Lit.Str("25:00:00"))));
        }

        [Fact]
        public void CastsCheckTheTargetRange()
        {
            // Surrounding spaces are trimmed before the cast, and the item keeps the exact SHORT
            // type.
            XQItem s = Eval.One(Eval.Call(new XS_short(), Lit.Str(" 123 ")), XQItemType.Q_INTEGER);
            Assert.Same(XQType.SHORT, s.ItemType);
            Assert.Equal(123, s.ValueAsInteger);
            Assert.Same(XQType.UNSIGNED_BYTE, Eval.One(Eval.Call(new XS_unsignedByte(), Lit.Int(255)), XQItemType.Q_INTEGER).ItemType);
            Assert.Equal(S("-1"), Call(new XS_negativeInteger(), Lit.Int(-1)));
            Assert.Equal(S("4294967295"), Call(new XS_unsignedInt(), Lit.Str("4294967295")));
            // A double is truncated toward zero, 2.9 to 2.
            Assert.Equal(S("2"), Call(new XS_short(), Dbl(2.9)));
            // Each of these falls outside its type or does not parse: 40000 exceeds short, 256
            // exceeds unsigned byte, 0 is not negative, "1x" is no integer.
            Assert.Equal("FORG0001", Eval.Code(() => Eval.Call(new XS_short(), Lit.Str("40000"))));
            Assert.Equal("FORG0001", Eval.Code(() => Eval.Call(new XS_unsignedByte(), Lit.Int(256))));
            Assert.Equal("FORG0001", Eval.Code(() => Eval.Call(new XS_negativeInteger(), Lit.Int(0))));
            Assert.Equal("FORG0001", Eval.Code(() => Eval.Call(new XS_short(), Lit.Str("1x"))));
            // Empty input gives empty output.
            Assert.Empty(Call(new XS_short(), Empty(XQType.STRING)));
            XQItem str = Eval.One(Eval.Call(new XS_string(), Dbl(1.5)), XQItemType.Q_STRING);
            Assert.Equal("1.5", str.ValueAsString);
            XQItem u = Eval.One(Eval.Call(new XS_untypedAtomic(), Lit.Int(7)), XQItemType.Q_ANYDOUBLE);
            Assert.Equal("7", u.ValueAsString);
        }

        [Fact]
        public void GetTimezoneOfMoments()
        {
            XQItem z = Eval.One(Eval.Call(new GetTimezone(), Moment("2024-01-02T03:04:05+05:30", XQType.DATE_TIME)), XQItemType.Q_DAYTIMEDURATION);
            // The +05:30 offset is returned as the duration PT5H30M; a negative offset gives a
            // negative duration.
            Assert.Equal("PT5H30M", z.ValueAsString);
            Assert.Equal(S("-PT2H"), Call(new GetTimezone(), Moment("10:00:00-02:00", XQType.TIME)));
            Assert.Empty(Call(new GetTimezone(), Empty(XQType.MOMENT)));
        }

        [Fact]
        public void TimedExecReadsItsArgumentToTheEnd()
        {
            long ms = Eval.One(Eval.Call(new XfnTimedExec(), Lit.Seq(XQType.INTEGER.star, new SingleInteger(1), new SingleInteger(2))),
                          XQItemType.Q_INTEGER).ValueAsInteger;
            // The result is a non-negative integer, named ms here.
            Assert.True(ms >= 0);
            Expression call = new ModuleContext().staticCheck(new XfnTimedExec().newCall(new Expression[] { Lit.Int(1) }), 0);
            // Static checking already types the call as a plain integer.
            Assert.Same(XQType.INTEGER, call.getType());
            // The error from Late's third item surfaces, so the argument is read to its end rather
            // than only its first item.
            Assert.Equal("FOER0000", Eval.Code(() => Eval.Call(new XfnTimedExec(), new Lit(new Late(), XQType.INTEGER.star))));
            // Errors raised inside the timed expression propagate with their own code.
            Assert.Equal("XPTY0004", Eval.Code(() => Eval.Call(new XfnTimedExec(), new Round().newCall(new Expression[] { Lit.Str("x") }))));
        }
    }
}
