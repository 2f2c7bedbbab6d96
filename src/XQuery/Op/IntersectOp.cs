/*
 * Evaluates both operands and merges their node sequences in document order, yielding only nodes
 * present in both.
 */
using System.Qizx.Api;
using System.Qizx.Xdm;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Op
{
	/// <summary> Sequence intersect or node-set intersection, operator 'intersect' in XQuery.</summary>
	public class IntersectOp:NodeExpression
	{
		
		public IntersectOp(Expression expr1, Expression expr2):base(expr1, expr2)
		{
		}
		
		public override void  Dump(ExprDisplay d)
		{
			d.header (this);
			d.child("expr1", this.expr1);
			d.child("expr2", this.expr2);
		}
		public override XQValue eval(Focus focus, EvalContext context)
		{
			context.at(this);
			return new Sequence(this, expr1.eval(focus, context), expr2.eval(focus, context));
		}
		public class Sequence:DualNodeSequence
		{
			private IntersectOp enclosingInstance;
			private void  InitBlock(IntersectOp enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public IntersectOp EnclosingInstance
			{
				get 
				{
					return enclosingInstance;
				}
				
			}

			internal Sequence(IntersectOp enclosingInstance, XQValue s1, XQValue s2)
			{
				InitBlock(enclosingInstance);
				init(s1, s2);
			}
			
			/// <summary>
			/// Merge join over two document-ordered inputs: the earlier head advances, both advance
			/// on a tie, and a tie is emitted. E.g. a,c against b,c skips a, then b, then returns
			/// c.
			/// </summary>
			public override bool Next()
			{
				while (true)
				{
					// A null head means that input is exhausted, so no further common node exists.
					if (n1 == null || n2 == null)
						return false;
					try
					{
						int order = n1.DocumentOrderCompareTo(n2);
						// item is taken before n1 is replaced, since on a tie n1 moves past the
						// matched node.
						item = n1;
						if (order <= 0)
							n1 = s1.Next() ? s1.GetBasicNode() : null;
						if (order >= 0)
							n2 = s2.Next() ? s2.GetBasicNode() : null;
						if (order == 0)
							return true;
					}
					catch (DataModelException e)
					{
						throw BasicNode.WrapDMException(e);
					}
				}
			}

            /// <summary>
            /// Returns null when re-evaluating either operand raises an EvaluationException.
            /// </summary>
            public override XQValue BornAgain()
            {
                try
                {
                    return new Sequence(enclosingInstance, s1.BornAgain(), s2.BornAgain());
                }
                catch (EvaluationException)
                {
                    return null;
                }
            }
		}
	}
}
