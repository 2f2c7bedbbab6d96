/*
 * Defines the base of every expression node: its static type, flags, child access for traversal,
 * static checking, and the evaluation entry points. The evalAs* defaults all funnel into eval
 * through evalAsOptItem and evalAsItem. A subclass that overrides only eval therefore gets every
 * other form, while one that overrides only a narrower form still needs eval or a StaticCheck
 * replacement. Default eval static-checks the node and evaluates whatever replaces it, and Dump
 * walks children by rank until Child returns null.
 */
using System.Qizx.Api;
using System.Qizx.Xdm;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Impl;

namespace System.Qizx.XQuery.Op
{
    /// <summary>
    /// Base of expression trees. Subclasses override eval or one of the evalAs* methods;
    /// the evalAs* defaults derive from eval.
    /// </summary>
    [Serializable]
    public abstract class Expression
    {
        public const int ISCONST_FLAG = 2;
        public const int HAS_REVERSESTEP = 16;

        /// <summary>
        /// Defaults to any number of items; subclasses narrow it in their constructors, and
        /// transfer copies it onto the replacing call.
        /// </summary>
        protected XQType type = XQType.ITEM.star;

        public virtual XQType getType()
        {
            return type;
        }

        public virtual int Flags
        {
            get { return 0; }
        }

        /// <summary>
        /// True only when Flags has ISCONST_FLAG; the base Flags reports 0, StringLiteral reports
        /// the flag.
        /// </summary>
        public virtual bool Constant
        {
            get { return (Flags & ISCONST_FLAG) != 0; }
        }

        public virtual Expression Child(int rank)
        {
            return null;
        }

        public virtual Expression StaticCheck(ModuleContext context, int flags)
        {
            return this;
        }

        public virtual void Dump(ExprDisplay d)
        {
            d.header(this);
            Expression c;
            // Stops at the first rank whose Child is null, so children are listed from rank 0 up
            // to the first gap.
            for (int i = 0; (c = Child(i)) != null; i++)
                d.child("child" + i, c);
        }

        /// <summary>
        /// Packs two quick codes into one int with the first operand in the high part: integer (1)
        /// with double (4) gives 20, while double with integer gives 65. The codes stay distinct
        /// only while each quick code is below 16.
        /// </summary>
        public static int combinedTypes(int c1, int c2)
        {
            return 16 * c1 + c2;
        }

        public static int combinedTypes(XQItemType t1, XQItemType t2)
        {
            return combinedTypes(t1.quickCode(), t2.quickCode());
        }

        /// <summary>
        /// Returns a new array one longer with e at the end; the input array is left unchanged, and
        /// null gives a one-element array.
        /// </summary>
        protected static Expression[] addExpr(Expression[] exprs, Expression e)
        {
            if (exprs == null)
                return new Expression[] { e };
            Expression[] res = new Expression[exprs.Length + 1];
            Array.Copy(exprs, res, exprs.Length);
            res[exprs.Length] = e;
            return res;
        }

        /// <summary>
        /// Hands the operand array itself to the call, not a copy, and keeps this node's static
        /// type on it; the returned call then stands in for this node.
        /// </summary>
        protected Expression transfer(Fn.Function.Call call, Expression[] args)
        {
            call.args = args;
            if (type != null)
                call.type = type;
            return call;
        }

        protected void checkFocus(Focus focus, EvalContext context)
        {
            // Reports XPDY0002 when there is no focus or the focus has no current item.
            if (focus == null || focus.currentItem() == null)
                context.error("XPDY0002", this, "no context item");
        }

        protected XQValue dmError(EvalContext context, DataModelException e)
        {
            // Uses the exception's own error code, falling back to FODC0002 when it has none; the
            // null return lets callers write return dmError(...).
            context.error(e.getErrorCode() ?? "FODC0002", this, e.Message);
            return null;
        }

        //============ Evaluation ============

        /// <summary>Default for expressions that are replaced at static check: checks, then evaluates the replacement.</summary>
        public virtual XQValue eval(Focus focus, EvalContext context)
        {
            // Checks with a fresh ModuleContext, not the module's own; if the check returns this
            // node or null, the node has no evaluation and XPTY0004 is reported.
            Expression checkd = StaticCheck(new ModuleContext(), 0);
            if (checkd != this && checkd != null)
                return checkd.eval(focus, context);
            context.error("XPTY0004", this, GetType().Name + " has no item value");
            return null;
        }

        public virtual XQItem evalAsOptItem(Focus focus, EvalContext context)
        {
            XQValue v = eval(focus, context);
            // An empty value yields null; the first item is read before the second Next, and a
            // second item reports XPTY0004.
            if (!v.Next())
                return null;
            XQItem item = v.Item;
            if (v.Next())
                context.error("XPTY0004", this, "more than one item");
            return item;
        }

        public virtual XQItem evalAsItem(Focus focus, EvalContext context)
        {
            XQItem item = evalAsOptItem(focus, context);
            if (item == null)
                context.error("XPTY0004", this, "empty sequence where an item is required");
            return item;
        }

        public virtual long evalAsInteger(Focus focus, EvalContext context)
        {
            return evalAsItem(focus, context).ValueAsInteger;
        }

        public virtual double evalAsDouble(Focus focus, EvalContext context)
        {
            return evalAsItem(focus, context).ValueAsDouble;
        }

        public virtual float evalAsFloat(Focus focus, EvalContext context)
        {
            return evalAsItem(focus, context).ValueAsFloat;
        }

        public virtual bool evalAsBoolean(Focus focus, EvalContext context)
        {
            return evalAsItem(focus, context).ValueAsBoolean;
        }

        /// <summary>
        /// Unlike evalAsOptString, which returns null on an empty operand, these numeric forms
        /// throw EmptyException; ExecInt and ExecDouble call them, so an empty operand leaves those
        /// comparisons through that exception.
        /// </summary>
        public virtual long evalAsOptInteger(Focus focus, EvalContext context)
        {
            XQItem item = evalAsOptItem(focus, context);
            if (item == null)
                throw EmptyException.instance();
            return item.ValueAsInteger;
        }

        public virtual double evalAsOptDouble(Focus focus, EvalContext context)
        {
            XQItem item = evalAsOptItem(focus, context);
            if (item == null)
                throw EmptyException.instance();
            return item.ValueAsDouble;
        }

        public virtual string evalAsOptString(Focus focus, EvalContext context)
        {
            XQItem item = evalAsOptItem(focus, context);
            return item == null ? null : item.ValueAsString;
        }

        public virtual bool evalEffectiveBooleanValue(Focus focus, EvalContext context)
        {
            XQValue v = eval(focus, context);
            // An empty sequence is false, and a sequence starting with a node is true without
            // looking further.
            if (!v.Next())
                return false;
            if (v.IsNode)
                return true;
            XQItem item = v.Item;
            // Two or more atomic items have no effective boolean value (FORG0006).
            if (v.Next())
                context.error("FORG0006", this, "effective boolean value of a sequence of several atomic items");
            // Only boolean, string, numeric, anyURI and Q_ANYDOUBLE items convert through
            // ValueAsBoolean; any other atomic type, such as a date, reports FORG0006.
            switch (item.ItemType.quickCode()) {
            case XQItemType.Q_BOOLEAN:
            case XQItemType.Q_STRING:
            case XQItemType.Q_ANYDOUBLE:
            case XQItemType.Q_ANYURI:
            case XQItemType.Q_INTEGER:
            case XQItemType.Q_DECIMAL:
            case XQItemType.Q_FLOAT:
            case XQItemType.Q_DOUBLE:
                return item.ValueAsBoolean;
            }
            context.error("FORG0006", this, "no effective boolean value for type " + item.ItemType);
            return false;
        }

        public virtual BasicNode EvalAsNode(Focus focus, EvalContext context)
        {
            XQItem item = evalAsItem(focus, context);
            if (!item.IsNode)
                context.error("XPTY0004", this, "a node is required");
            return item.GetBasicNode();
        }

        /// <summary>Writes the items of the value to output: nodes are copied, atoms become text (space-separated).</summary>
        public virtual void EvalAsEvents(XMLPushStreamBase output, Focus focus, EvalContext context)
        {
            XQValue v = eval(focus, context);
            // Calls noSpace at the start and after each copied node, so the separating space goes
            // only between consecutive atoms: (1, 2, <a/>, 3) gives "1 2", then the node, then
            // "3".
            output.noSpace();
            while (v.Next()) {
                if (v.IsNode) {
                    output.putNodeCopy(v.GetNode(), 0);
                    output.noSpace();
                } else
                    output.putAtomText(v.ValueAsString);
            }
        }
    }
}
