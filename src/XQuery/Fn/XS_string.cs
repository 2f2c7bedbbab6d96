/*
 * Declares the xs:string constructor, which casts one atomic argument to STRING.
 */
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
	public class XS_string : CastFunction
	{
		internal static Prototype[] protos =
		{
			Prototype.xs ("string", XQType.STRING, typeof (Exec))
				.arg ("srcval", XQType.ANY_ATOMIC_TYPE)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
	}
}
