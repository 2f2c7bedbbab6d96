/*
 * Implements the node "before" comparison. It evaluates both operands, takes the first item of
 * each as a node, and tests whether the first node precedes the second in document order. If
 * either operand is empty, eval gives the empty sequence while evalAsBoolean gives false. Items
 * after the first are never read, and data model errors are rethrown through WrapDMException.
 */
using System.Qizx.Xdm;
using System.Qizx.Api;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Op
{
    //======================================================================
    /**
     * Implements the 'before' operator for node comparison.
     */
    [Serializable]
    public class BeforeOp : NodeComparison
    {
        public BeforeOp(Expression expr1, Expression expr2) : base(expr1, expr2)
        {
        }
        public override XQValue eval(Focus focus, EvalContext context)
        {
            XQValue seq1 = expr1.eval(focus, context);
            XQValue seq2 = expr2.eval(focus, context);

            try {
                // When seq1 is empty, seq2 is not advanced, because && short-circuits.
                return !(seq1.Next() && seq2.Next()) ? XQValues.Empty :
                       new SingleBoolean(
                           seq1.GetNode().DocumentOrderCompareTo(seq2.GetNode())
                                                                           < 0);
            } catch (DataModelException ex) {
                throw BasicNode.WrapDMException(ex);
            }
        }

        public override bool evalAsBoolean(Focus focus, EvalContext context)
        {
            XQValue seq1 = expr1.eval(focus, context);
            XQValue seq2 = expr2.eval(focus, context);

            // An empty operand gives false here, where eval would give the empty sequence.
            if (!seq1.Next() || !seq2.Next())
                return false;

            try {
                return seq1.GetNode().DocumentOrderCompareTo(seq2.GetNode()) < 0;
            } catch (DataModelException ex) {
                throw BasicNode.WrapDMException(ex);
            }
        }
    }
}
