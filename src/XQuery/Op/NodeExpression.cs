/*
 * Holds the two node-sequence operands of a set operator and types the result as any number of
 * nodes. Child exposes the operands as ranks 0 and 1 for Dump, and StaticCheck replaces each by
 * its checked form while keeping this node.
 */
namespace System.Qizx.XQuery.Op
{
    /// <summary>Base of binary node-set operators (union, intersect, except).</summary>
    [Serializable]
    public abstract class NodeExpression : Expression
    {
        protected Expression expr1;
        protected Expression expr2;

        public NodeExpression(Expression expr1, Expression expr2)
        {
            this.expr1 = expr1;
            this.expr2 = expr2;
            type = XQType.NODE.star;
        }

        public override Expression Child(int rank)
        {
            return rank == 0 ? expr1 : rank == 1 ? expr2 : null;
        }

        public override Expression StaticCheck(ModuleContext context, int flags)
        {
            expr1 = context.staticCheck(expr1, 0);
            expr2 = context.staticCheck(expr2, 0);
            return this;
        }
    }
}
