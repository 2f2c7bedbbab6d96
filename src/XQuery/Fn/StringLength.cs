/*
 * Registers string-length in two forms: with no argument it measures the string value of the
 * context item, and with one argument it measures that argument. An empty argument counts as 0.
 * For example, the letter "a" followed by one emoji is 3 UTF-16 units with one low surrogate, so
 * the result is 2.
 */
using System.Linq;

namespace System.Qizx.XQuery.Fn
{
    /**
     * Implements string-length(srcval)
     */
    [Serializable]
    public class StringLength : Function
    {
        internal static Prototype[] protos;

        public override Prototype[] Protos {
            get { return protos; }
        }
        static StringLength()
        {
            protos = new Prototype[] {
                Prototype.fn("string-length", XQType.INTEGER.opt, typeof(StringLength.Exec)),
                Prototype.fn("string-length", XQType.INTEGER.opt, typeof(StringLength.Exec))
                    .arg("srcval", XQType.STRING.opt)
            };
        }

        [Serializable]
        public class Exec : Function.IntegerCall
        {
            public override long evalAsInteger(Focus focus, EvalContext context)
            {
                context.at(this);
                String srcval;
                // The zero-argument form needs a context item, which checkFocus verifies before
                // currentItem is read.
                if (args.Length == 0) {
                    this.checkFocus(focus, context);
                    srcval = focus.currentItem().ValueAsString;
                } else
                    srcval = args[0].evalAsOptString(focus, context);
                // characters, not UTF-16 units: the low half of a surrogate pair is not counted
                return srcval == null ? 0 : srcval.Length - srcval.Count(char.IsLowSurrogate);
            }
        }
    }
}
