/*
 * Registers the xs:unsignedInt constructor with one atomic argument. It has no Exec of its own:
 * the shared CastFunction.Exec performs the conversion.
 */
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
    /**
     * Implements xs:unsignedInt(val)
     */
    [Serializable]
    public class XS_unsignedInt : CastFunction
    {
        internal static Prototype[] protos;

        public override Prototype[] Protos {
            get { return protos; }
        }
        static XS_unsignedInt()
        {
            protos = new Prototype[] {
                Prototype.xs("unsignedInt", XQType.UNSIGNED_INT, typeof(CastFunction.Exec))
                    .arg("srcval", XQType.ANY_ATOMIC_TYPE)
            };
        }
    }
}
