/*
 * Registers an extension function, named timed-exec in the extensions namespace, that takes one
 * string argument and returns an integer. Its Exec evaluates the argument expression, pulls every
 * item of the result, and returns the elapsed wall-clock time in milliseconds.
 */
using System;
using System.Qizx.Xdm;
using System.Qizx.Api;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Impl;
using System.Qizx.XQuery.Fn;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery.Ext
{
	/// <summary>
	/// Extension function xfn:timed-exec
	/// </summary>
	public class XfnTimedExec : ExtensionFunction
	{
		internal static QName qfname;
		internal static Prototype[] protos;
		public override Prototype[] Protos {
			get { return protos; }
		}
		static XfnTimedExec ()
		{
			qfname = IQName.GetQName (EXTENSIONS_NS, "timed-exec");
            protos = new Prototype[] {
				new Prototype (qfname,
					XQType.INTEGER,
					typeof (Exec))
					.arg ("query", XQType.STRING)
			};
		}
		
		/// <summary>
		/// Calls the query in $query and returns the time needed for the call, in ms 
		/// </summary>
		public class Exec : IntegerCall
		{
			public override long evalAsInteger (Focus focus, EvalContext context)
			{
				context.at (this);

				// Converts local clock ticks into milliseconds since the Unix epoch. Only the
				// difference with the second reading is returned, so the epoch offset cancels out.
				long time = (DateTime.Now.Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerMillisecond;
				XQValue rs = args[0].eval (focus, context);
				// Draining the sequence is what makes a value that computes items on Next do its
				// work inside the timed span; without the loop, only the set-up of the value would
				// be measured.
				while (rs.Next ()) {
				}
				
				return (DateTime.Now.Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerMillisecond - time;
			}
		}
	}
}
