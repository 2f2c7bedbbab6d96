/*
 * Implements substring-before, with an optional third argument naming a collation. Both strings
 * are evaluated and the collator is resolved before any result is chosen. The search is done by
 * Collations.indexOf with that collator.
 */
using System.Qizx.Util;

namespace System.Qizx.XQuery.Fn
{
    /**
     * Implements substring-before(sourceString, searchString)
     * or substring-before(sourceString, searchString, collation)
     */
    [Serializable]
    public class SubstringBefore : Function
    {
        internal static Prototype[] protos;

        public override Prototype[] Protos {
            get { return protos; }
        }
        static SubstringBefore()
        {
            protos = new Prototype[] {
                Prototype.fn("substring-before", XQType.STRING.opt, typeof(SubstringBefore.Exec))
                    .arg("op1", XQType.STRING.opt)
                    .arg("op2", XQType.STRING.opt),
                Prototype.fn("substring-before", XQType.STRING.opt, typeof(SubstringBefore.Exec))
                    .arg("op1", XQType.STRING.opt)
                    .arg("op2", XQType.STRING.opt)
                    .arg("collationLiteral", XQType.STRING)
            };
        }

        [Serializable]
        public class Exec : Function.OptStringCall
        {
            public override string evalAsOptString(Focus focus, EvalContext context)
            {
                String seq = args[0].evalAsOptString(focus, context);
                String seq2 = args[1].evalAsOptString(focus, context);
                // With only two arguments, null is passed as the collation expression.
                System.Globalization.CompareInfo collator = this.getCollator(
                                    args.Length < 3 ? null : args[2], focus, context);
                context.at(this);

                // An empty or absent search string gives "" without searching.
                if (seq2 == null || seq2.Length == 0)
                    return "";

                // An absent source string is searched as "".
                if (seq == null)
                    seq = "";
                int pos = Collations.indexOf(seq, seq2, collator);

                // A negative position means no match and gives "". Otherwise the text before the
                // position is returned: a match at position 3 in "tattoo" gives "tat".
                return pos < 0 ? "" : seq.Substring(0, pos);
            }
        }
    }
}
