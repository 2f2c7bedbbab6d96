/*
 * Declares the xs:untypedAtomic constructor. It casts one atomic argument and is named by
 * XQType.untypedAtomic through the Prototype constructor.
 */
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
	public class XS_untypedAtomic : CastFunction
	{
		internal static Prototype[] protos =
		{
			new Prototype (XQType.untypedAtomic, XQType.UNTYPED_ATOMIC, typeof (Exec))
				.arg ("srcval", XQType.ANY_ATOMIC_TYPE)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
	}
}
