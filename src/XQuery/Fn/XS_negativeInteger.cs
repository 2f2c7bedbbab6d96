/*
 * Declares the xs:negativeInteger constructor, which casts one atomic argument to
 * NEGATIVE_INTEGER.
 */
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
	public class XS_negativeInteger : CastFunction
	{
		internal static Prototype[] protos =
		{
			Prototype.xs ("negativeInteger", XQType.NEGATIVE_INTEGER, typeof (Exec))
				.arg ("srcval", XQType.ANY_ATOMIC_TYPE)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
	}
}
