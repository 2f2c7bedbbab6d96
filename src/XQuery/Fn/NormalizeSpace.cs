/*
 * Implements normalize-space. Normalize drops leading and trailing spaces, tabs, newlines and
 * carriage returns, and turns each inner run of them into a single space. Exec normalizes its
 * argument, or the context item's string value when called without arguments. An empty argument
 * yields the empty string.
 */
using System;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Op;
using System.Text;

namespace System.Qizx.XQuery.Fn
{
	public class NormalizeSpace : Function
	{
		internal static Prototype[] protos =
		{
			Prototype.fn ("normalize-space", XQType.STRING.opt, typeof (Exec)),
			Prototype.fn ("normalize-space", XQType.STRING.opt, typeof (Exec))
				.arg ("srcval", XQType.STRING.opt)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
		
		public static String Normalize (String src)
		{
			StringBuilder sb = new StringBuilder ();
			// needSpace marks a pending separator. It is set only after some output exists, which
			// drops leading whitespace. It is written only before the next non-whitespace
			// character, which drops trailing whitespace. For example, "  a \t b  " becomes "a b".
			bool needSpace = false;
			for (int i = 0, len = src.Length; i < len; i++) {
				char c = src [i];
				// Only these four characters count as whitespace. Other Unicode spaces are copied
				// as they are.
				if (c == ' ' || c == '\t' || c == '\n' || c == '\r') {
					if (sb.Length > 0)
						needSpace = true;
				} else {
					if (needSpace) sb.Append (' ');
					sb.Append (c);
					needSpace = false;
				}
			}
			return sb.ToString ();
		}

		public class Exec : OptStringCall 
		{
			public override String evalAsOptString (Focus focus, EvalContext context)
			{
				String value = null;
				if (args.Length == 0) {
					checkFocus (focus, context);
					value = focus.currentItem ().ValueAsString;
				} else {
					value = args [0].evalAsOptString (focus, context);
				}
				context.at (this);
				// An empty-sequence argument gives "" rather than the empty sequence.
				return value == null ? "" : Normalize (value);
			}
		}
	}
}
