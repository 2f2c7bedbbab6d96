namespace System.Qizx.XQuery.Op
{
    /// <summary>
    /// Integer range of a full-text distance or times filter: lower/upper bound expressions,
    /// a null bound being open (0 / int.MaxValue).
    /// </summary>
    [Serializable]
    public class RangeExpr : Expression
    {
        public Expression lower;
        public Expression upper;

        public RangeExpr(Expression lower, Expression upper)
        {
            this.lower = lower;
            this.upper = upper;
        }

        public override Expression Child(int rank)
        {
            return rank == 0 ? lower : rank == 1 ? upper : null;
        }

        public override bool Constant
        {
            get { return (lower == null || lower.Constant) && (upper == null || upper.Constant); }
        }

        public override Expression StaticCheck(ModuleContext context, int flags)
        {
            lower = context.staticCheck(lower, 0);
            upper = context.staticCheck(upper, 0);
            return this;
        }

        /// <summary>Returns an int[2] { min, max }.</summary>
        public virtual object evaluate(Focus focus, EvalContext context)
        {
            int min = lower == null ? 0 : (int) lower.evalAsInteger(focus, context);
            int max = upper == null ? int.MaxValue : (int) upper.evalAsInteger(focus, context);
            return new int[] { min, max };
        }
    }
}
