/*
 * Exercises XQuery operator expressions: multiplication, value comparisons, intersect, the
 * node-order comparison, try/catch, replace updates, document construction, double literals, axis
 * steps and the Dump display. Many cases run static checking first through Checked, which may
 * return a specialized evaluator class, and assert both that class and the evaluated result. One
 * demands exactly one item, Nodes drains a value into a list, and Ctx records what a try/catch
 * binds to its error variable. Documents come from small XML strings loaded into XdmDocument, and
 * replace cases apply their pending updates through the context's UpdateList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Xdm;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Op;
using Xunit;

namespace SystemQizx.Tests
{
    public class OperatorTests
    {
        static XdmDocument Doc(string xml)
        {
            var d = new XdmDocument();
            d.Load(XmlReader.Create(new StringReader(xml)));
            return d;
        }

        /// <summary>
        /// Element test by local name with a null namespace; the Dump output shows it as
        /// Element(*:a).
        /// </summary>
        static BaseNodeFilter Name(string n) { return new BaseNodeFilter(XdmNodeType.Element, null, n); }

        static List<BasicNode> Nodes(XQValue v)
        {
            var res = new List<BasicNode>();
            while (v.Next()) res.Add(v.GetBasicNode());
            return res;
        }

        static Expression Checked(Expression e) { return new ModuleContext().staticCheck(e, 0); }
        static Lit Node(params XQItem[] nodes) { return Lit.Seq(XQType.NODE.star, nodes); }
        static Lit Dbl(double d) { return new Lit(new SingleDouble(d), XQType.DOUBLE); }
        /// <summary>
        /// The literal's static type is the duration's own item type, year-month or day-time.
        /// </summary>
        static Lit Dur(string s) { XQDuration d = XQDuration.parseDuration(s); return new Lit(new SingleDuration(d), new SingleDuration(d).ItemType); }
        static Lit Date(string s) { return new Lit(new SingleMoment(XQDate.parseDate(s), XQType.DATE), XQType.DATE); }
        /// <summary>
        /// Fails unless the expression yields exactly one item.
        /// </summary>
        static XQItem One(Expression e) { XQValue v = Eval.Expr(e); Assert.True(v.Next()); XQItem i = v.Item; Assert.False(v.Next()); return i; }

        /// <summary>
        /// Keeps the last value given to storeLocal so a caller can inspect what try/catch binds to
        /// its variable; the address and other arguments are ignored.
        /// </summary>
        class Ctx : EvalContext
        {
            public XQValue stored;
            public Ctx() : base(0) { }
            public override void storeLocal(int address, XQValue value, bool flag, object extra) { stored = value; }
        }

        [Fact]
        public void MulChoosesEvaluatorAndMultiplies()
        {
            // Static checking picks the evaluator from the operand types: two integers get
            // ExecInt, a double operand ExecDouble, a duration ExecAny.
            Assert.IsType<MulOp.ExecInt>(Checked(new MulOp(Lit.Int(6), Lit.Int(7))));
            Assert.IsType<MulOp.ExecDouble>(Checked(new MulOp(Dbl(1.5), Lit.Int(2))));
            Assert.IsType<MulOp.ExecAny>(Checked(new MulOp(Dur("P1Y"), Lit.Int(2))));
            XQItem i = One(new MulOp(Lit.Int(6), Lit.Int(7)));
            Assert.Equal(XQType.INTEGER, i.ItemType);
            Assert.Equal(42, i.ValueAsInteger);
            // Decimal times integer stays decimal and float times integer stays float: the result
            // takes the wider numeric type.
            i = One(new MulOp(new Lit(new SingleDecimal(2.5m), XQType.DECIMAL), Lit.Int(4)));
            Assert.Equal(XQType.DECIMAL, i.ItemType);
            Assert.Equal(10m, i.ValueAsDecimal);
            i = One(new MulOp(new Lit(new SingleFloat(1.5f), XQType.FLOAT), Lit.Int(2)));
            Assert.Equal(XQType.FLOAT, i.ItemType);
            Assert.Equal(3f, i.ValueAsFloat);
            i = One(new MulOp(Dbl(1.5), Lit.Int(2)));
            Assert.Equal(XQType.DOUBLE, i.ItemType);
            Assert.Equal(3.0, i.ValueAsDouble);
            Assert.Equal("P2Y", One(new MulOp(Dur("P1Y"), Lit.Int(2))).ValueAsString);
            // 1 month times 2.5 gives 2.5 months, which comes out as P3M.
            Assert.Equal("P3M", One(new MulOp(Dur("P1M"), Dbl(2.5))).ValueAsString);
            Assert.Equal("PT1H30M", One(new MulOp(Dur("PT1H"), new Lit(new SingleDecimal(1.5m), XQType.DECIMAL))).ValueAsString);
            // Number times duration works in either order.
            Assert.Equal("PT2H", One(new MulOp(Lit.Int(2), Dur("PT1H"))).ValueAsString);
            // An empty operand gives an empty result, whether its static type is optional integer
            // or optional item.
            Assert.False(Eval.Expr(new MulOp(Lit.Seq(XQType.INTEGER.opt), Lit.Int(2))).Next());
            Assert.False(Eval.Expr(new MulOp(Lit.Seq(XQType.ITEM.opt), Lit.Int(2))).Next());
        }

        [Fact]
        public void MulErrors()
        {
            // long.MaxValue * 2 overflows a long and raises FOAR0002, also when the static type is
            // only ITEM and the generic path evaluates it.
            Assert.Equal("FOAR0002", Eval.Code(() => Eval.Expr(new MulOp(Lit.Int(long.MaxValue), Lit.Int(2)))));
            Assert.Equal("FOAR0002", Eval.Code(() => Eval.Expr(new MulOp(Lit.Seq(XQType.ITEM, new SingleInteger(long.MaxValue)), Lit.Int(2)))));
            // A string operand is a type error.
            Assert.Equal("XPTY0004", Eval.Code(() => Eval.Expr(new MulOp(Lit.Str("a"), Lit.Int(2)))));
            // Multiplying either kind of duration by NaN raises FOCA0005.
            Assert.Equal("FOCA0005", Eval.Code(() => Eval.Expr(new MulOp(Dur("P1Y"), Dbl(double.NaN)))));
            Assert.Equal("FOCA0005", Eval.Code(() => Eval.Expr(new MulOp(Dur("PT1H"), Dbl(double.NaN)))));
        }

        /// <summary>
        /// Builds the comparison, checks it, asserts the evaluator class, then evaluates it under a
        /// zero-timezone context.
        /// </summary>
        static XQValue Cmp(Func<Expression, Expression, ValueComparison> op, Expression a, Expression b, Type exec)
        {
            Expression e = Checked(op(a, b));
            Assert.IsType(exec, e);
            return e.eval(null, new EvalContext(0));
        }

        /// <summary>
        /// Asserts at least one item and returns the first as a boolean.
        /// </summary>
        static bool True(XQValue v) { Assert.True(v.Next()); return v.Item.ValueAsBoolean; }

        [Fact]
        public void ValueComparisons()
        {
            Assert.True(True(Cmp((a, b) => new ValueGeOp(a, b), Lit.Int(3), Lit.Int(2), typeof(ValueComparison.ExecInt))));
            Assert.True(True(Cmp((a, b) => new ValueLeOp(a, b), Lit.Int(2), Lit.Int(2), typeof(ValueComparison.ExecInt))));
            Assert.False(True(Cmp((a, b) => new ValueGeOp(a, b), Lit.Int(2), Lit.Int(3), typeof(ValueComparison.ExecInt))));
            // long.MinValue <= 1 must hold at the integer extreme.
            Assert.True(True(Cmp((a, b) => new ValueLeOp(a, b), Lit.Int(long.MinValue), Lit.Int(1), typeof(ValueComparison.ExecInt))));
            Assert.True(True(Cmp((a, b) => new ValueGeOp(a, b), Dbl(2.5), Lit.Int(2), typeof(ValueComparison.ExecDouble))));
            // Every comparison with NaN is false, NaN eq NaN included, while ne is true.
            Assert.False(True(Cmp((a, b) => new ValueGeOp(a, b), Dbl(double.NaN), Dbl(1), typeof(ValueComparison.ExecDouble))));
            Assert.False(True(Cmp((a, b) => new ValueEqOp(a, b), Dbl(double.NaN), Dbl(double.NaN), typeof(ValueComparison.ExecDouble))));
            Assert.True(True(Cmp((a, b) => new ValueNeOp(a, b), Dbl(double.NaN), Dbl(1), typeof(ValueComparison.ExecDouble))));
            // Strings and dates go through ExecAny.
            Assert.True(True(Cmp((a, b) => new ValueEqOp(a, b), Lit.Str("a"), Lit.Str("a"), typeof(ValueComparison.ExecAny))));
            Assert.False(True(Cmp((a, b) => new ValueGeOp(a, b), Lit.Str("a"), Lit.Str("b"), typeof(ValueComparison.ExecAny))));
            Assert.True(True(Cmp((a, b) => new ValueLeOp(a, b), Date("2024-01-02"), Date("2024-03-01"), typeof(ValueComparison.ExecAny))));
            Assert.False(True(Cmp((a, b) => new ValueGeOp(a, b), Date("2024-01-02"), Date("2024-03-01"), typeof(ValueComparison.ExecAny))));
            // An empty operand gives an empty result in the integer and generic evaluators alike.
            Assert.False(Cmp((a, b) => new ValueGeOp(a, b), Lit.Seq(XQType.INTEGER.opt), Lit.Int(1), typeof(ValueComparison.ExecInt)).Next());
            Assert.False(Cmp((a, b) => new ValueGeOp(a, b), Lit.Seq(XQType.STRING.opt), Lit.Str("a"), typeof(ValueComparison.ExecAny)).Next());
            Assert.Equal("XPTY0004", Eval.Code(() => Eval.Expr(new ValueGeOp(Lit.Str("a"), Lit.Int(1)))));
            var hour = new Lit(SingleDuration.newDT(XQDuration.parseDuration("PT1H")), XQType.DAY_TIME_DURATION);
            // A string is not cast to a day-time duration for comparison, so this is XPTY0004 too.
            Assert.Equal("XPTY0004", Eval.Code(() => Eval.Expr(new ValueEqOp(hour, Lit.Str("PT1H")))));
        }

        [Fact]
        public void IntersectKeepsCommonNodesInOrder()
        {
            BasicNode r = Doc("<r><a/><b/><c/><d/></r>").GetFirstChild();
            List<BasicNode> all = Nodes(r.GetChildren(null));
            // Element children of r intersected with b and d give b and d in document order.
            var e = new IntersectOp(new ChildStep(new BaseNodeFilter(XdmNodeType.Element, null, null)), Node(all[1], all[3]));
            Assert.Equal(new[] { all[1], all[3] }, Nodes(Eval.Expr(e, new Focus(r))));
            // Disjoint sets, or an empty operand, give an empty result.
            Assert.Empty(Nodes(Eval.Expr(new IntersectOp(Node(all[0], all[2]), Node(all[1], all[3])))));
            Assert.Empty(Nodes(Eval.Expr(new IntersectOp(Node(), Node(all[1])))));
        }

        [Fact]
        public void BeforeComparesDocumentOrder()
        {
            BasicNode r = Doc("<r><a/><b/></r>").GetFirstChild();
            List<BasicNode> ab = Nodes(r.GetChildren(null));
            Assert.True(One(new BeforeOp(Node(ab[0]), Node(ab[1]))).ValueAsBoolean);
            Assert.False(One(new BeforeOp(Node(ab[1]), Node(ab[0]))).ValueAsBoolean);
            // An empty operand yields the empty sequence, whose boolean value in the next line is
            // false.
            Assert.False(Eval.Expr(new BeforeOp(Node(), Node(ab[0]))).Next());
            Assert.False(Checked(new BeforeOp(Node(ab[0]), Node())).evalAsBoolean(null, new EvalContext(0)));
            // A parent precedes its children in document order.
            Assert.True(Checked(new BeforeOp(Node(r), Node(ab[0]))).evalAsBoolean(null, new EvalContext(0)));
        }

        /// <summary>
        /// Evaluates to FOAR0002 with the message "integer overflow".
        /// </summary>
        static Expression Overflow() { return new MulOp(Lit.Int(long.MaxValue), Lit.Int(2)); }
        static TryCatchExpr.Catch Clause(string code, string result)
        {
            // A null code gives a clause with no name test, which the cases below use as a
            // catch-all.
            return new TryCatchExpr.Catch(code == null ? null : Name(code)) { handler = Lit.Str(result) };
        }

        [Fact]
        public void TryCatch()
        {
            var ctx = new Ctx();
            // The error reaches storeLocal, which Ctx records, and the handler's value is
            // returned.
            XQValue v = Checked(new TryCatchExpr(Overflow(), IQName.GetQName("err"), Lit.Str("caught"))).eval(null, ctx);
            Assert.Equal(new[] { "caught" }, Eval.Strings(v));
            Assert.True(ctx.stored.Next());
            // The bound error is an element named after the error code whose string value is the
            // message.
            BasicNode err = ctx.stored.GetBasicNode();
            Assert.Equal(XdmNodeType.Element, err.NodeType);
            Assert.Equal("FOAR0002", err.NodeName.Name);
            Assert.Equal("integer overflow", err.StringValue);
            // Without an error the protected expression's value passes through.
            Assert.Equal(new[] { "1" }, Eval.Strings(Eval.Expr(new TryCatchExpr(Lit.Int(1), IQName.GetQName("err"), Lit.Str("caught")))));

            var t = new TryCatchExpr(Overflow(), Clause("XPTY0004", "type"));
            t.addCatch(Clause("FOAR0002", "overflow"));
            t.addCatch(Clause(null, "any"));
            // Clauses are tried in order: XPTY0004 does not match, so the FOAR0002 clause handles
            // the overflow before the catch-all.
            Assert.Equal(new[] { "overflow" }, Eval.Strings(Eval.Expr(t)));
            t = new TryCatchExpr(new ValueGeOp(Lit.Str("a"), Lit.Int(1)), Clause("FOAR0002", "overflow"));
            t.addCatch(Clause(null, "any"));
            // The type error from comparing "a" with 1 skips the FOAR0002 clause and lands in the
            // catch-all.
            Assert.Equal(new[] { "any" }, Eval.Strings(Eval.Expr(t)));
            Assert.Equal(new[] { "2" }, Eval.Strings(Eval.Expr(new TryCatchExpr(Lit.Int(2), Clause("XPTY0004", "type")))));
            // With no matching clause the original error propagates.
            Assert.Equal("FOAR0002", Eval.Code(() => Eval.Expr(new TryCatchExpr(Overflow(), Clause("XPTY0004", "type")))));
        }

        [Fact]
        public void ReplaceNodeAndValue()
        {
            XdmDocument d = Doc("<r><a>x</a><b>y<i/></b><c/></r>");
            BasicNode r = d.GetFirstChild();
            BasicNode n = Doc("<n>new</n>").GetFirstChild();
            var ctx = new EvalContext(0);
            Checked(new ReplaceExpr { where = new ChildStep(Name("a")), what = Node(n) }).eval(new Focus(r), ctx);
            Checked(new ReplaceExpr { where = new ChildStep(Name("b")), what = Lit.Str("z"), mode = ReplaceExpr.VALUE }).eval(new Focus(r), ctx);
            Checked(new ReplaceExpr { where = new ChildStep(Name("c")), what = Lit.Seq(XQType.STRING.star, new SingleString("s"), new SingleString("t")) }).eval(new Focus(r), ctx);
            // Replacements are only queued: before apply the document still reads "xy".
            Assert.Equal("xy", r.StringValue);
            ctx.UpdateList.apply();
            // b's content, its i child included, becomes the text z, and the strings s and t
            // become one text joined by a space.
            Assert.Equal("<r><n>new</n><b>z</b>s t</r>", d.OuterXml);
            d = Doc("<r><a/><b/><c/></r>");
            r = d.GetFirstChild();
            // The replacement can come from the same document: a becomes a c, and the original c
            // stays.
            Checked(new ReplaceExpr { where = new ChildStep(Name("a")), what = new ChildStep(Name("c")) }).eval(new Focus(r), ctx);
            ctx.UpdateList.apply();
            Assert.Equal("<r><c /><b /><c /></r>", d.OuterXml);
        }

        [Fact]
        public void DocumentConstructorBuildsDocument()
        {
            Expression e = Checked(new DocumentConstructor(new TextLiteral("hello")));
            XQItem i = One(e);
            Assert.True(i.IsNode);
            // The result is a document node whose string value is its text content.
            Assert.Equal(XdmNodeType.Document, i.GetBasicNode().NodeType);
            Assert.Equal("hello", i.GetBasicNode().StringValue);
            // EvalAsNode yields the same kind of document directly as a node.
            BasicNode n = e.EvalAsNode(null, new EvalContext(0));
            Assert.Equal(XdmNodeType.Document, n.NodeType);
            Assert.Equal("hello", n.StringValue);
        }

        [Fact]
        public void DoubleLiteralIsConstantDouble()
        {
            var e = new DoubleLiteral(1.5);
            Assert.True(e.Constant);
            XQItem i = One(e);
            Assert.Equal(XQType.DOUBLE, i.ItemType);
            Assert.Equal(1.5, i.ValueAsDouble);
        }

        [Fact]
        public void AxisSteps()
        {
            BasicNode r = Doc("<r><a><x><a/></x></a>t<b/><a/></r>").GetFirstChild();
            List<BasicNode> kids = Nodes(r.GetChildren(null));
            List<BasicNode> two = Nodes(Eval.Expr(new ChildStep(Name("a")), new Focus(r)));
            // The child step keeps only direct children named a, not the nested a under x.
            Assert.Equal(new[] { kids[0], kids[3] }, two);
            Assert.Equal(new[] { "t" }, Eval.Strings(Eval.Expr(new ChildStep(new BaseNodeFilter(XdmNodeType.Text, null, null)), new Focus(r))));
            BasicNode x = kids[0].GetFirstChild(), inner = x.GetFirstChild();
            var all = new BaseNodeFilter(XdmNodeType.Element, null, null);
            // Ancestors come back in document order, root first, not nearest first.
            Assert.Equal(new[] { r, kids[0], x }, Nodes(Eval.Expr(new AncestorStep(all), new Focus(inner))));
            // With name a, ancestor-or-self keeps the inner a itself and the outer a, skipping r
            // and x.
            Assert.Equal(new[] { kids[0], inner }, Nodes(Eval.Expr(new AncestorOrSelfStep(Name("a")), new Focus(inner))));
            Assert.Equal(new[] { kids[0] }, Nodes(Eval.Expr(new AncestorStep(Name("a")), new Focus(inner))));
            foreach (Expression step in new Expression[] { new ChildStep(Name("a")), new AncestorStep(Name("a")), new AncestorOrSelfStep(Name("a")) })
                Assert.Equal("XPTY0020", Eval.Code(() => Eval.Expr(step, new Focus(new SingleInteger(1)))));
            Assert.Equal("XPDY0002", Eval.Code(() => Eval.Expr(new ChildStep(Name("a")))));
            Assert.Equal("XPDY0002", Eval.Code(() => Eval.Expr(new AncestorStep(all))));
            // A focus holding null counts as no focus.
            Assert.Equal("XPDY0002", Eval.Code(() => Eval.Expr(new AncestorOrSelfStep(all), new Focus(null))));
        }

        [Fact]
        public void DumpPrintsTree()
        {
            var d = new ExprDisplay();
            // Checked turns the ValueGeOp into ValueComparison.ExecInt, which the output shows;
            // the MulOp below is unchecked and prints as MulOp.
            Checked(new TryCatchExpr(new ValueGeOp(Lit.Int(3), Lit.Int(2)), IQName.GetQName("err"),
                new DocumentConstructor(new TextLiteral("hi")))).Dump(d);
            new MulOp(new ChildStep(Name("a")), new DoubleLiteral(2)).Dump(d);
            // Each level nests by two spaces, with operands under labels such as "left:" and list
            // entries under indexes like "[0]:".
            Assert.Equal("TryCatchExpr\n  caught:\n    ValueComparison.ExecInt\n      test=>=\n      left:\n        Lit\n      right:\n        Lit\n"
                + "  handler:\n    DocumentConstructor\n      [0]:\n        TextLiteral\n          value=hi\n"
                + "MulOp\n  expr1:\n    ChildStep\n      nodeTest=Element(*:a)\n  expr2:\n    DoubleLiteral\n      value=double 2\n", d.ToString());
        }
    }
}
