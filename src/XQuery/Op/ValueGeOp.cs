/*
 * Value comparison 'ge': its shared GeTest accepts a comparison result of EQ or GT and reverses to
 * the 'le' test, since a ge b equals b le a.
 */
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Op
{
    /// <summary> Value greater-or-equal comparison operator (ge).</summary>
    public class ValueGeOp : ValueComparison
	{
		protected internal override Test getTest() { return ValueGeOp.TEST; }
		
		public ValueGeOp(Expression expr1, Expression expr2):base(expr1, expr2)
		{
		}
        public static readonly Test TEST = new GeTest();
        public class GeTest : Test
        {
            public virtual string Name
            {
                get
                {
                    return ">=";
                }
            }

            /// <summary>
            /// diff is the comparison outcome; LT or any other value gives false.
            /// </summary>
            public virtual bool make(int diff)
            {
                return diff == EQ || diff == GT;
            }

            public virtual Test reverse()
            {
                return ValueLeOp.TEST;
            }
        }
    }
}
