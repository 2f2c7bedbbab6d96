/*
 * Checks how full-text selection operators expand into selections with merged match options, and
 * how posting iterators combine word positions into matches. Term expands to a Word selection
 * through expandOptions, so the expansion cases can read back the options, weight and position
 * filters each node received. Leaf iterators read positions straight from the Docs strings, where
 * a word's position is its index after splitting on spaces. AllIterator and PhraseIterator combine
 * several Leafs, and Run drains any iterator into a "doc:start-end" list that each case compares
 * with an expected string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Qizx.Api;
using System.Qizx.Api.FullText;
using System.Qizx.Queries;
using System.Qizx.Queries.Iterators;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Op;
using Xunit;

namespace SystemQizx.Tests
{
    public class FullTextTests
    {
        /// <summary>
        /// Carries the word so a case can tell which Term produced a selection.
        /// </summary>
        class Word : Selection { public string w; }

        class Term : FTSelectionOp
        {
            readonly string w;
            public Term(string w) : base(new StringLiteral(w)) { this.w = w; }
            /// <summary>
            /// expandOptions attaches the options, weight and filters to the new Word before it is
            /// returned, and the cases below inspect them on the result.
            /// </summary>
            public override Selection expand(Focus f, EvalContext c, MatchOptions o, float weight)
            {
                Word s = new Word { w = w };
                expandOptions(s, f, c, o, weight);
                return s;
            }
        }

        /// <summary>
        /// Positions in the expected strings are word indexes in these strings; doc 2 and doc 7
        /// hold no "b", so "a b" never matches in them.
        /// </summary>
        static readonly string[] Docs = { "a b", "b x a", "x a", "a x x x b", "b a b", "c a b x", "a b x a b", "a a x a a" };

        // positions of one word in each document of Docs
        class Leaf : PostingIteratorBase
        {
            readonly string w;
            public Leaf(string w) { this.w = w; }
            /// <summary>
            /// Indexes of every token equal to w, e.g. for "a" in "a b x a b" it gives [0, 3]; an
            /// empty array means the word is absent.
            /// </summary>
            int[] Pos(int d) { return Docs[d].Split(' ').Select((t, i) => t == w ? i : -1).Where(i => i >= 0).ToArray(); }
            public override bool skipToDoc(int docId)
            {
                // Never moves backwards: if already at or past docId it stays put and only reports
                // whether it is not yet exhausted.
                if (curDocId >= docId) return curDocId < PostingIterator_Fields.MAX_DOCID;
                // Linear scan from docId, clamped to 0, to the first document containing the word;
                // changeDoc makes it current.
                for (int d = Math.Max(docId, 0); d < Docs.Length; d++)
                    if (Pos(d).Length > 0) { changeDoc(d); return true; }
                return noMoreDocs();
            }
            protected override bool basicSkipToNode(int nodeId, int limit)
            {
                // First position at or after nodeId, or MAX_NODEID when none remains; it counts as
                // a hit only if it lies below limit.
                curNodeId = Pos(curDocId).Where(p => p >= nodeId).DefaultIfEmpty(PostingIterator_Fields.MAX_NODEID).First();
                return curNodeId < limit;
            }
            /// <summary>
            /// copyFilters puts this iterator's filters on the fresh Leaf.
            /// </summary>
            public override PostingIterator bornAgain() { return copyFilters(new Leaf(w)); }
        }

        class SumSquares : Scorer
        {
            public float normAll(float[] w) { return w.Sum(x => x * x); }
            public float scoreAll(float[] s) { return s.Sum(); }
        }

        static PostingIterator[] L(string words) { return words.Split(' ').Select(w => (PostingIterator) new Leaf(w)).ToArray(); }

        static AllIterator All(string words, bool ordered = false)
        {
            AllIterator it = new AllIterator(L(words));
            it.setOrdered(ordered);
            return it;
        }

        // every match of every document: "doc:start-end"
        static string Run(PostingIterator it)
        {
            List<string> r = new List<string>();
            // After each document, d jumps past the current DocId so skipToDoc finds the next
            // document with a match; the loop ends when skipToDoc reports no more.
            for (int d = 0; it.skipToDoc(d); d = it.DocId + 1)
            {
                int len = Docs[it.DocId].Split(' ').Length;
                // inRange finds the first match in [0, len) and nextBefore each later one; each
                // match is recorded as NodeId to NodeEnd.
                for (bool ok = it.inRange(0, len); ok; ok = it.nextBefore(len))
                    r.Add(it.DocId + ":" + it.NodeId + "-" + it.NodeEnd);
            }
            // Once skipToDoc fails, the iterator must be exhausted with DocId at MAX_DOCID.
            Assert.Equal(PostingIterator_Fields.MAX_DOCID, it.DocId);
            return string.Join(" ", r);
        }

        [Fact]
        public void AndAndNotExpandWithInheritedOptions()
        {
            FTAndOp and = new FTAndOp(new Term("a"), new FTNotOp(new Term("b")))
            {
                matchOptions = new MatchOptions { caseSensitivity = 1 },
                weight = new DoubleLiteral(2.5),
                posFilters = new FTPosFilters { windowExpr = new DoubleLiteral(5), windowUnit = 1, distance = new RangeExpr(new DoubleLiteral(1), null) }
            };
            FTSelectionOp op = (FTSelectionOp) and.StaticCheck(new ModuleContext(), 0);
            MatchOptions inh = new MatchOptions { language = "en", caseSensitivity = 0, stemming = 1 };
            // The own caseSensitivity 1 overrides the inherited 0, while language "en" and
            // stemming 1 come from the inherited options; the own weight 2.5 replaces 0.5.
            And s = (And) op.expand(new Focus(null), new EvalContext(), inh, 0.5f);
            MatchOptions mo = s.MatchOptions;
            // A new MatchOptions object holds the merge, so inh itself is left as it was and is
            // not the result.
            Assert.True(mo != inh && mo.caseSensitivity == 1 && mo.language == "en" && mo.stemming == 1);
            Assert.Equal(MatchOptions.UNSPECIFIED, mo.diacritics);
            Assert.Equal(2.5f, s.Weight);
            Assert.Equal(5, s.PosFilters.window);
            // The range literal has no upper bound, which shows up as int.MaxValue.
            Assert.Equal(new[] { 1, int.MaxValue }, (int[]) s.PosFilters.distanceRange);

            Word a = (Word) s.Child1;
            Not not = (Not) s.Child2;
            Word b = (Word) not.Child;
            Assert.Equal("a", a.w);
            Assert.Equal("b", b.w);
            // Children share the parent's merged options object and weight, while position filters
            // stay only on the top And.
            foreach (Selection c in new Selection[] { a, not, b })
            {
                Assert.Same(mo, c.MatchOptions);
                Assert.Equal(2.5f, c.Weight);
                Assert.Null(c.PosFilters);
            }

            // no own options: the inherited ones pass through
            Not n = (Not) new FTNotOp(new Term("c")).expand(null, new EvalContext(), inh, 0.5f);
            Assert.True(n.MatchOptions == inh && n.Child.MatchOptions == inh && n.Child.Weight == 0.5f && n.PosFilters == null);
        }

        [Fact]
        public void WindowUnitOtherThanWordsIsFT0001()
        {
            FTNotOp not = new FTNotOp(new Term("a")) { posFilters = new FTPosFilters { windowExpr = new DoubleLiteral(2), windowUnit = 2 } };
            // expand itself raises the error: window unit 2 fails where unit 1 passed in the
            // previous case.
            EvaluationException e = Assert.Throws<EvaluationException>(() => not.expand(null, new EvalContext(), new MatchOptions(), 1f));
            Assert.Equal("FT0001", e.getErrorCode());
        }

        [Fact]
        public void AllWordsOrderedAndUnordered()
        {
            // Unordered takes either order: doc 1 "b x a" gives 0-2, doc 4 "b a b" gives 0-1 and
            // 1-2, and doc 6 adds 1-3 from b at 1 and a at 3.
            Assert.Equal("0:0-1 1:0-2 3:0-4 4:0-1 4:1-2 5:1-2 6:0-1 6:0-4 6:1-3 6:3-4", Run(All("a b")));
            // Ordered keeps only spans where a precedes b, dropping 1:0-2, 4:0-1 and 6:1-3.
            Assert.Equal("0:0-1 3:0-4 4:1-2 5:1-2 6:0-1 6:0-4 6:3-4", Run(All("a b", true)));
        }

        [Fact]
        public void WindowDistanceAndContent()
        {
            AllIterator w = All("a b");
            w.WindowConstraint = 2;
            // Window 2 keeps spans covering at most 2 words: 1:0-2 covers 3 and 3:0-4 covers 5, so
            // both drop.
            Assert.Equal("0:0-1 4:0-1 4:1-2 5:1-2 6:0-1 6:3-4", Run(w));
            AllIterator ow = All("a b", true);
            ow.WindowConstraint = 3;
            Assert.Equal("0:0-1 4:1-2 5:1-2 6:0-1 6:3-4", Run(ow));
            AllIterator d = All("a b");
            d.setDistanceConstraint(1, 2);
            // The distance counts words between the two, here 1 or 2: "b x a" spans pass, while
            // adjacent spans (0 between) and 3:0-4 (3 between) fail.
            Assert.Equal("1:0-2 6:1-3", Run(d));

            string[] expected = { "0:0-1 1:0-2 3:0-4 4:0-1 6:0-1 6:0-4", "0:0-1 1:0-2 3:0-4 4:1-2 6:0-4 6:3-4", "0:0-1 1:0-2 3:0-4 6:0-4" };
            for (int content = 1; content <= 3; content++)
            {
                AllIterator c = All("a b");
                c.ContentConstraint = content;
                // In these lists setting 1 keeps spans starting at word 0, setting 2 spans ending
                // at the last word (4:1-2 in the 3-word doc 4), and setting 3 only spans covering
                // the whole document.
                Assert.Equal(expected[content - 1], Run(c));
            }
        }

        [Fact]
        public void PhraseAdjacentOrApart()
        {
            Assert.Equal("0:0-1 4:1-2 5:1-2 6:0-1 6:3-4", Run(new PhraseIterator(L("a b"), true)));
            Assert.Equal("0:0-1 4:1-2 5:1-2 6:0-1 6:3-4", Run(new PhraseIterator(L("a b"), false)));
            Assert.Equal("1:0-2 6:1-3", Run(new PhraseIterator(L("b x a"), true)));
            // No document has b, a, x in that sequence, so the result is empty and Run still ends
            // exhausted.
            Assert.Equal("", Run(new PhraseIterator(L("b a x"), false)));
            // In "a a x a a" the adjacent pairs are 0-1 and 3-4; the x at 2 breaks the middle.
            Assert.Equal("7:0-1 7:3-4", Run(new PhraseIterator(L("a a"), true)));
        }

        [Fact]
        public void SkipToDocLeapfrogs()
        {
            AllIterator it = All("c a b");
            Assert.True(it.skipToDoc(0));
            // Only doc 5 "c a b x" contains c, so the first skip leaps over docs 0-4.
            Assert.Equal(5, it.DocId);
            Assert.False(it.skipToDoc(6));
            Assert.Equal("5:0-2", Run(All("c a b")));
        }

        [Fact]
        public void BornAgainKeepsConstraints()
        {
            AllIterator w = All("a b");
            w.WindowConstraint = 2;
            w.addFilter(p => p.DocId != 4);
            // The copy keeps window 2 and the filter: the window-2 list above minus its two doc 4
            // matches.
            Assert.Equal("0:0-1 5:1-2 6:0-1 6:3-4", Run(w.bornAgain()));
            AllIterator o = All("a b", true);
            o.setDistanceConstraint(0, 0);
            Assert.Equal(Run(All("a b", true).bornAgain()), Run(All("a b", true)));
            // Distance 0..0 means adjacent words only, and the copy still applies it, dropping
            // 3:0-4 and 6:0-4 from the ordered list.
            Assert.Equal("0:0-1 4:1-2 5:1-2 6:0-1 6:3-4", Run(o.bornAgain()));
            Assert.Equal("1:0-2 6:1-3", Run(new PhraseIterator(L("b x a"), false).bornAgain()));
        }

        [Fact]
        public void WeightingAndScore()
        {
            PostingIterator[] leaves = L("a b");
            ((Leaf) leaves[0]).Weight = 3;
            ((Leaf) leaves[1]).Weight = 4;
            AllIterator it = new AllIterator(leaves) { Weight = 2 };
            Scorer sc = new SumSquares();
            // leaves: 3/9 and 4/16; norm = 1/9 + 1/16 = 25/144
            Assert.Equal(2 / (25f / 144), it.computeWeighting(sc), 3);
            // Puts the iterator on doc 0's match 0:0-1 so computeScore has a current match; 91 =
            // 27 + 64, so the expected score is about 31.6, checked to 3 decimals.
            Assert.True(it.skipToDoc(0) && it.inRange(0, 2));
            // leaves score 3*9 and 4*16
            Assert.Equal(2 * (25f / 144) * 91, it.computeScore(sc), 3);
        }
    }
}
