/*
 * Declares xs:time in two forms: a cast from one atomic value, and a three-integer form handled by
 * ExecM. ExecM builds an XQTime from hours, minutes and seconds with the remaining three
 * constructor arguments set to zero. It reports any XQDateTimeException as an ERR_ARGTYPE error.
 */
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
	public class XS_time : CastFunction 
	{
		internal static Prototype[] protos = {
			Prototype.xs ("time", XQType.TIME, typeof (Exec))
				.arg ("srcval", XQType.ANY_ATOMIC_TYPE),
			Prototype.xs ("time", XQType.TIME, typeof (ExecM))
				.arg ("hours", XQType.INTEGER)
				.arg ("minutes", XQType.INTEGER)
				.arg ("seconds", XQType.INTEGER)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
		public class ExecM : Call
		{
			public override XQValue eval (Focus focus, EvalContext context)
			{
				int hh = (int) args[0].evalAsInteger (focus, context);
				int mm = (int) args[1].evalAsInteger (focus, context);
				// Seconds arrive as a whole number, so this form cannot express fractional
				// seconds.
				int ss = (int) args[2].evalAsInteger (focus, context);

				context.at (this);
				try {
					return new SingleMoment (
						new XQTime (hh, mm, ss, 0, 0, 0),
						XQType.TIME);
				} catch (XQDateTimeException e) {
					// Out-of-range components are reported as an argument-type error, and the
					// empty sequence follows only if context.error returns.
					context.error (ERR_ARGTYPE, this, e.Message);
					return XQValues.Empty;
				}
			}
		}
	}
}
