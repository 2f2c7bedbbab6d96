/*
 * Declares the xs:short constructor, which casts one atomic argument to SHORT.
 */
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
	public class XS_short : CastFunction
	{
		internal static Prototype[] protos =
		{
			Prototype.xs ("short", XQType.SHORT, typeof (Exec))
				.arg ("srcval", XQType.ANY_ATOMIC_TYPE)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
	}
}
