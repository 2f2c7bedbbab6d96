/*
 * Declares the xs:dateTime constructors. The one-argument form casts an atomic value. The six- and
 * seven-argument forms use ExecEx, which builds an XQDateTime from year, month, day, hours,
 * minutes and seconds. A timezone argument is given in hours; without it, the context's implicit
 * timezone is used, in minutes. Invalid components raise XQDateTimeException, which is reported as
 * an ERR_ARGTYPE error.
 */
using System;
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery.Fn
{
	public class XS_dateTime : CastFunction 
	{
		internal static Prototype[] protos = {
			Prototype.xs ("dateTime", XQType.DATE_TIME, typeof (Exec))
				.arg ("src", XQType.ATOM),
			Prototype.xs ("dateTime", XQType.DATE_TIME, typeof (ExecEx))
				.arg ("year", XQType.INTEGER)
				.arg ("month", XQType.INTEGER)
				.arg ("day", XQType.INTEGER)
				.arg ("hours", XQType.INTEGER)
				.arg ("minutes", XQType.INTEGER)
				.arg ("seconds", XQType.DOUBLE),
			Prototype.xs ("dateTime", XQType.DATE_TIME, typeof (ExecEx))
				.arg ("year", XQType.INTEGER)
				.arg ("month", XQType.INTEGER)
				.arg ("day", XQType.INTEGER)
				.arg ("hours", XQType.INTEGER)
				.arg ("minutes", XQType.INTEGER)
				.arg ("seconds", XQType.DOUBLE)
				.arg ("timezone", XQType.INTEGER.opt)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
		public class ExecEx : Call
		{
			public override XQValue eval (Focus focus, EvalContext context)
			{
				int yy = (int) args[0].evalAsInteger (focus, context);
				int mm = (int) args[1].evalAsInteger (focus, context);
				int dd = (int) args[2].evalAsInteger (focus, context);
				int hh = (int) args[3].evalAsInteger (focus, context);
				int min = (int) args[4].evalAsInteger (focus, context);
				double ss = args [5].evalAsDouble(focus, context);
				// The timezone argument is scaled from hours to minutes, so -5 becomes -300,
				// matching the unit of ImplicitTimezone.
				int zone = args.Length > 6
					? (int) (args[6].evalAsInteger (focus, context) * 60)
					: context.ImplicitTimezone;
				
				context.at (this);
				try {
					// zone is split into a sign, hours and minutes. For example, -300 gives -1, 5
					// and 0, and 330 gives +1, 5 and 30.
					return SingleMoment.dateTime (
						new XQDateTime (yy, mm, dd, hh, min, ss,
							zone<0 ? -1 : 1, Math.Abs (zone) / 60, Math.Abs (zone) % 60));
				} catch (XQDateTimeException e) {
					// Bad components surface as an argument-type error. The empty sequence is
					// returned only if context.error returns.
					context.error (ERR_ARGTYPE, this, e.Message);
					return XQValues.Empty;
				}
			}
		}
	}
}
