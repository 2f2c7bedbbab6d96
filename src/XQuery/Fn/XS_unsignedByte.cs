/*
 * Declares the xs:unsignedByte constructor, which casts one atomic argument to UNSIGNED_BYTE.
 */
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
	public class XS_unsignedByte : CastFunction
	{
		internal static Prototype[] protos =
		{
			Prototype.xs ("unsignedByte", XQType.UNSIGNED_BYTE, typeof (Exec))
				.arg ("srcval", XQType.ANY_ATOMIC_TYPE)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
	}
}
