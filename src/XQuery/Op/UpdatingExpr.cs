/*
 * Base of expressions that change nodes: where selects the target, what gives the new content, and
 * mode picks the variant. UpdateList.replaceNodes reads these three fields when recording a
 * replacement. The static type is an optional none, and what may be null, which Dump prints as ().
 */
namespace System.Qizx.XQuery.Op
{
    /// <summary>Base of updating expressions: target node(s) in where, new content in what.</summary>
    [Serializable]
    public abstract class UpdatingExpr : Expression
    {
        public Expression where;
        public Expression what;
        /// <summary>Variant of the update, e.g. ReplaceExpr.VALUE.</summary>
        public int mode;

        protected UpdatingExpr()
        {
            type = XQType.NONE.opt;
        }

        public override Expression Child(int rank)
        {
            return rank == 0 ? where : rank == 1 ? what : null;
        }

        public override void Dump(ExprDisplay d)
        {
            d.header(this);
            d.property("mode", mode.ToString());
            d.child("where", where);
            d.child("what", what);
        }

        public override Expression StaticCheck(ModuleContext context, int flags)
        {
            where = context.staticCheck(where, 0);
            what = context.staticCheck(what, 0);
            return this;
        }
    }
}
