/*
 * Supplies the not-equal test for value comparisons: make holds for any difference other than EQ.
 * The test is its own reverse, because swapping the operands keeps inequality. ExecDouble compares
 * against the shared TEST instance so that NaN operands come out as not equal.
 */
namespace System.Qizx.XQuery.Op
{
    /// <summary>Value not-equal comparison operator (ne).</summary>
    public class ValueNeOp : ValueComparison
    {
        public ValueNeOp(Expression expr1, Expression expr2) : base(expr1, expr2)
        {
        }

        protected internal override Test getTest()
        {
            return TEST;
        }

        public static readonly Test TEST = new NeTest();

        public class NeTest : Test
        {
            public virtual string Name
            {
                get { return "!="; }
            }

            public virtual bool make(int diff)
            {
                return diff != EQ;
            }

            public virtual Test reverse()
            {
                return this;
            }
        }
    }
}
