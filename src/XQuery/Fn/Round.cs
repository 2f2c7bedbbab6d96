/*
 * Implements round by dispatching on the runtime type of its single argument. Doubles and floats
 * go through halfUp, decimals through Conversion.round, and integers are returned unchanged. An
 * empty argument gives the empty sequence, and any other type is reported as a bad argument.
 * halfUp is also used by MulOp to round scaled year-month durations.
 */
using System.Qizx.XQuery.Dt;
using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Fn
{
    /**
     * Implements round(op)
     */
    [Serializable]
    public class Round : Function
    {
        internal static Prototype[] protos;

        public override Prototype[] Protos {
            get { return protos; }
        }
        static Round()
        {
            protos = new Prototype[] {
                Prototype.fn("round", XQType.NUMERIC.opt, typeof(Round.Exec))
                    .arg("arg", XQType.NUMERIC.opt)
            };
        }

        [Serializable]
        public class Exec : Function.Call
        {
            public override XQValue eval(Focus focus, EvalContext context)
            {
                XQItem val = args[0].evalAsOptItem(focus, context);
                // The empty case is handled before the type dispatch, so it never reaches the
                // error.
                if (val == null)
                    return XQValues.Empty;
                context.at(this);
                switch (val.ItemType.quickCode()) {
                case XQItemType.Q_DOUBLE:
                case XQItemType.Q_ANYDOUBLE:
                    return new SingleDouble(halfUp(val.ValueAsDouble));

                case XQItemType.Q_FLOAT:
                    // A float is rounded as a double and then narrowed back to float.
                    return new SingleFloat((float) halfUp(val.ValueAsFloat));

                case XQItemType.Q_DECIMAL:
                    return new SingleDecimal(
                            Conversion.round(val.ValueAsDecimal));

                case XQItemType.Q_INTEGER:
                    return new SingleItem(val);

                default:
                    break;
                }
                context.badTypeForArg(val.ItemType, args[0], -1, "numeric");
                return null;
            }

            // halves go towards positive infinity (Math.Round goes to even); keeps the sign of -0.5..-0
            internal static double halfUp(double d)
            {
                // For example, 2.5: floor is 2 and the difference is 0.5, so the result is 3. For
                // -2.5: floor is -3 and the difference is 0.5, so the result is -2. For -0.3:
                // floor is -1 and the difference is 0.7, so the result is 0, and CopySign makes it
                // -0. NaN stays NaN because the comparison is false.
                double r = Math.Floor(d);
                return Math.CopySign(d - r >= 0.5 ? r + 1 : r, d);
            }
        }
    }
}
