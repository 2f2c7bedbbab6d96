/*
 * Represents a constant string in the expression tree. It reports itself constant through Flags,
 * has string as its static type, and returns its text either as a one-item value or directly from
 * evalAsOptString without building an item.
 */
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Op
{
    /// <summary>String literal.</summary>
    [Serializable]
    public class StringLiteral : Expression
    {
        protected string value;

        public StringLiteral(string value)
        {
            this.value = value;
            type = XQType.STRING;
        }

        public override int Flags
        {
            get { return ISCONST_FLAG; }
        }

        public override void Dump(ExprDisplay d)
        {
            d.header(this);
            d.property("value", value);
        }

        public override XQValue eval(Focus focus, EvalContext context)
        {
            return new SingleString(value);
        }

        public override string evalAsOptString(Focus focus, EvalContext context)
        {
            return value;
        }
    }
}
