/*
 * Registers lower-case with one optional string argument and evaluates it with string.ToLower, so
 * the current culture's casing rules apply.
 */
namespace System.Qizx.XQuery.Fn
{
    /**
     * Implements lower-case(op)
     */
    [Serializable]
    public class LowerCase : Function
    {
        internal static Prototype[] protos;

        public override Prototype[] Protos {
            get { return protos; }
        }
        static LowerCase()
        {
            protos = new Prototype[] {
                Prototype.fn("lower-case", XQType.STRING.opt, typeof(LowerCase.Exec))
                    .arg("srcval", XQType.STRING.opt)
            };
        }

        [Serializable]
        public class Exec : Function.OptStringCall
        {
            public override string evalAsOptString(Focus focus, EvalContext context)
            {
                String seq = args[0].evalAsOptString(focus, context);
                context.at(this);
                // An empty argument gives the empty string, not an empty sequence.
                return seq == null ? "" : seq.ToLower();
            }
        }
    }
}
