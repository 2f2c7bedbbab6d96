/*
 * Base for expressions whose natural result is a double. Subclasses implement evalAsDouble, and
 * the generic eval wraps that result in a SingleDouble. DoubleLiteral is the constant case: it
 * returns its stored value and declares itself constant with no children.
 */
using System.Qizx.Xdm;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Op
{
    /**
     * Expression that uses an evaluation protocol optimized for value type double.
     */
    [Serializable]
    public abstract class DoubleExpression : Expression
    {
        //============ Evaluation ============
        public abstract override double evalAsDouble(Focus focus, EvalContext context);

        public override XQValue eval(Focus focus, EvalContext context)
        {
            // Each call allocates a new SingleDouble item.
            return new SingleDouble(evalAsDouble(focus, context));
        }
    }

    //======================================================================
    [Serializable]
    public class DoubleLiteral : DoubleExpression
    {
        /**
         * The value
         */
        public double value;

        public override int Flags {
            // Always reports the expression as constant, since its value never depends on focus or
            // context.
            get { return ISCONST_FLAG; }
        }

        public DoubleLiteral(double value)  : base()
        {
            this.value = value;
            // The static type is fixed at xs:double at construction.
            type = XQType.DOUBLE;
        }

        public override Expression Child(int rank)
        {
            // A literal has no child expressions at any rank.
            return null;
        }

        public override void Dump(ExprDisplay d)
        {
            d.header(this);
            d.property("value", "double " + value);
        }
        public override double evalAsDouble(Focus focus, EvalContext context)
        {
            return value;
        }
    }
}
