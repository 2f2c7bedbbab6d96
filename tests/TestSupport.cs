/*
 * Test helpers that feed literal expressions through the library's own static check and
 * evaluation, then read the results back. Lit wraps a fixed value with its static type, Eval.Call
 * and Eval.Expr check an expression in a fresh ModuleContext and evaluate it with a fresh
 * EvalContext, and Strings, One and Code inspect the resulting sequence or the error raised.
 */
using System.Collections.Generic;
using System.Qizx.Api;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Fn;
using System.Qizx.XQuery.Op;

namespace SystemQizx.Tests
{
    /// <summary>A constant expression, as a parser would hand one in: a value with its static type.</summary>
    public class Lit : Expression
    {
        private readonly XQValue value;
        public Lit(XQValue value, XQType type) { this.value = value; this.type = type; }
        /// <summary>
        /// Hands out value.BornAgain() rather than value itself, since callers consume results with
        /// Next() and the same literal may be evaluated more than once.
        /// </summary>
        public override XQValue eval(Focus focus, EvalContext context) { return value.BornAgain(); }

        public static Lit Int(long v) { return new Lit(new SingleInteger(v), XQType.INTEGER); }
        public static Lit Str(string v) { return new Lit(new SingleString(v), XQType.STRING); }
        public static Lit Seq(XQType type, params XQItem[] items)
        {
            var seq = new ArraySequence(items.Length, null);
            foreach (var i in items) seq.addItem(i);
            return new Lit(seq, type);
        }
    }

    public static class Eval
    {
        /// <summary>Calls a function the way the library joins it: prototype by arity, static check, evaluation.</summary>
        public static XQValue Call(Function f, params Expression[] args) { return Call(f, null, args); }

        public static XQValue Call(Function f, Focus focus, params Expression[] args)
        {
            // The expression returned by staticCheck is what gets evaluated, not the raw call from
            // newCall.
            Expression call = new ModuleContext().staticCheck(f.newCall(args), 0);
            return call.eval(focus, new EvalContext(0));
        }

        public static XQValue Expr(Expression e, Focus focus = null)
        {
            return new ModuleContext().staticCheck(e, 0).eval(focus, new EvalContext(0));
        }

        public static List<string> Strings(XQValue v)
        {
            // Drains v with Next(), so the value is exhausted afterwards and cannot be read again.
            var res = new List<string>();
            while (v.Next()) res.Add(v.Item.ValueAsString);
            return res;
        }

        /// <summary>The single item of a result, checked for its type.</summary>
        public static XQItem One(XQValue v, int quickCode)
        {
            // Requires exactly one item: an empty or longer result fails the assertion before any
            // type check.
            Xunit.Assert.True(v.Next());
            XQItem i = v.Item;
            Xunit.Assert.False(v.Next());
            Xunit.Assert.Equal(quickCode, i.ItemType.quickCode());
            return i;
        }

        public static string Code(System.Action a)
        {
            // Returns null when the action completes; exceptions other than EvaluationException
            // are not caught and propagate to the test.
            try { a(); } catch (EvaluationException e) { return e.getErrorCode(); }
            return null;
        }
    }
}
