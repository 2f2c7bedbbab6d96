/*
 * Implements fn:true, a function with no arguments whose Exec records the call site in the context
 * and returns true.
 */
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery.Fn
{
	/// <summary>
	/// Function true
	/// </summary>
	public class True : Function
	{
		internal static Prototype[] protos =
		{
			Prototype.fn ("true", XQType.BOOLEAN, typeof (Exec))
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
		public class Exec : BoolCall 
		{
			public override bool evalAsBoolean (Focus focus, EvalContext context)
			{
				context.at (this);
				return true;
			}
		}
	}
}
