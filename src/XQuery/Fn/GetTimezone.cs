/*
 * Returns the timezone of a date, time or dateTime value as a duration, or the empty sequence when
 * the argument is empty. The moment's timezone offset is treated as minutes and multiplied by 60
 * to form the duration.
 */
using System;
using System.Qizx.XQuery.Dt;
using System.Qizx.Api.Util;
using System.Qizx.XQuery.Impl;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery.Fn
{
	/// <summary>
	/// Function get-timezone
	/// </summary>
	public class GetTimezone : Function
	{
		internal static Prototype[] protos =
		{
			Prototype.fn ("get-timezone", XQType.DURATION.opt, typeof (Exec))
				.arg ("op", XQType.MOMENT.opt)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}

		public class Exec : Call 
		{
			public override XQValue eval (Focus focus, EvalContext context)
			{
				XQItem item = args[0].evalAsOptItem (focus, context);
				context.at (this);
				if (item == null)
					return XQValues.Empty;
				
				// The prototype limits the argument to moment types, which is what lets this cast
				// go unchecked.
				MomentValue momentVal = (MomentValue) item;
				int offset = momentVal.Value.TimeZone;
                // For example, an offset of 120 becomes 7200 seconds, which is a two-hour
                // duration.
                return new SingleDuration(new XQDuration(0, offset * 60));
			}
		}
	}
}
