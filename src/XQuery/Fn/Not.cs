/*
 * Implements fn:not by negating the effective boolean value of its single argument. Under XQuery
 * rules, an empty sequence therefore yields true.
 */
using System.Qizx.XQuery.Op;
using System.Qizx.Xdm;
using System.Qizx.Api;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Impl;

namespace System.Qizx.XQuery.Fn
{
	/// <summary>
	/// Function not
	/// </summary>
	public class Not : Function
	{
		internal static Prototype[] protos =
		{
			Prototype.fn ("not", XQType.BOOLEAN, typeof (Exec))
				.arg ("srcval", XQType.ITEM.star)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}

		public class Exec : BoolCall 
		{
			public override bool evalAsBoolean (Focus focus, EvalContext context)
			{
				context.at (this);
				return ! args[0].evalEffectiveBooleanValue (focus, context);
			}
		}
	}
}
