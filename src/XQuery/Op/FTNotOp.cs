/*
 * Full-text Not operator: expand turns the expression into a Not query selection whose child is
 * the expansion of exp1.
 */
using System.Qizx.Api;
using System.Qizx.Api.Util.FullText;
using System.Qizx.XQuery.Dt;
using System.Qizx.Queries;

namespace System.Qizx.XQuery.Op
{
    /// <summary>
    /// The <code>Not</code> operator of full-text expressions.
    /// </summary>
    public class FTNotOp : FTSelectionOp
    {
        public FTNotOp(FTSelectionOp exp1, FTSelectionOp exp2) : base(exp1)
        {
            base.addChild(this.exp2 = exp2);
        }

        public FTNotOp(FTSelectionOp exp1) : base(exp1)
        {
        }

        public override Selection expand(Focus focus, EvalContext context, MatchOptions inherited, float inheritedWeight)
        {
            // Options and weight are applied to sel first, so the child expansion inherits sel's
            // match options and weight rather than the caller's.
            Not sel = new Not( );	// prepare a query Selection
            expandOptions(sel, focus, context, inherited, inheritedWeight);
            sel.Child = exp1.expand(focus, context, sel.MatchOptions, sel.Weight);
            return sel;
        }
    }
}
