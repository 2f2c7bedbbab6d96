/*
 * Implements the * operator in two stages. At static check, the operand types pick an executor:
 * integer times integer uses ExecInt, any pairing that involves a double uses ExecDouble, and
 * every other combination uses ExecAny, which dispatches again on the runtime types. A pair of
 * types is coded as 16 * left + right, using the T_ constants. The duration cases scale either a
 * year-month duration in months or a day-time duration in seconds by a numeric operand on either
 * side.
 */
using System.Qizx.XQuery.Fn;
using System.Qizx.Xdm;
using System.Qizx.Api;
using System.Qizx.XQuery.Dt;
using System.Qizx.Api.Util;

namespace System.Qizx.XQuery.Op
{
    /**
     * Implementation of arithmetic {@code *} operator.
     */
    [Serializable]
    public class MulOp : NumericOp
    {
        // operand type codes; a pair of operands is coded 16 * left + right
        private const int T_INT = 1, T_DEC = 2, T_FLOAT = 3, T_DOUBLE = 4, T_YM = 10, T_DT = 11;

        public virtual Prototype[] Protos { get { return null; } }

        public MulOp(Expression expr1, Expression expr2) : base(expr1, expr2)
        {
        }

        public override void Dump(ExprDisplay d)
        {
            d.header(this);
            d.child("expr1", operands[0]);
            d.child("expr2", operands[1]);
        }

        public override Expression StaticCheck(ModuleContext context, int flags)
        {
            // For example, an integer times a double is 16 * 1 + 4 = 20, so ExecDouble is chosen.
            // An integer times a float is 19, which is not listed, so it goes to ExecAny.
            switch (combinedArgTypes(context)) {
            case 16 * T_INT + T_INT:
                // transfer hands the operands to the new executor, which then replaces this node.
                return transfer(new ExecInt(), operands);
            case 16 * T_INT + T_DOUBLE:
            case 16 * T_DEC + T_DOUBLE:
            case 16 * T_FLOAT + T_DOUBLE:
            case 16 * T_DOUBLE + T_INT:
            case 16 * T_DOUBLE + T_DEC:
            case 16 * T_DOUBLE + T_FLOAT:
            case 16 * T_DOUBLE + T_DOUBLE:
                return transfer(new ExecDouble(), operands);
            default:
                return transfer(new ExecAny(), operands);
            }
        }

        [Serializable]
        public class ExecInt : Function.OptIntegerCall
        {
            public override long evalAsOptInteger(Focus focus, EvalContext context)
            {
                long v1 = args[0].evalAsOptInteger(focus, context);
                long v2 = args[1].evalAsOptInteger(focus, context);
                context.at(this);
                // The product is first computed in double to test the integer range. For example,
                // 2^32 * 2^32 = 2^64 exceeds the long range and reports FOAR0002; otherwise the
                // exact long product is returned.
                if (!Conversion.isIntegerRange((double)v1 * (double)v2))
                    context.error(XQException.FOAR0002, this, "integer overflow");
                return v1 * v2;
            }
        }

        [Serializable]
        public class ExecDouble : Function.OptDoubleCall
        {
            public override double evalAsOptDouble(Focus focus, EvalContext context)
            {
                double v1 = args[0].evalAsOptDouble(focus, context);
                double v2 = args[1].evalAsOptDouble(focus, context);
                context.at(this);
                return v1 * v2;
            }
        }

        [Serializable]
        public class ExecAny : Function.NumericCall
        {
            public override XQValue eval(Focus focus, EvalContext context)
            {
                // Both operands are evaluated before either is tested. If either is empty, the
                // result is the empty sequence.
                XQItem value1 = args[0].evalAsOptItem(focus, context), value2 = args[1].evalAsOptItem(focus, context);
                context.at(this);
                if (value1 == null || value2 == null)
                    return XQValues.Empty;

                switch (NumericOp.combinedArgTypes(value1, value2)) {
                case 16 * T_INT + T_INT:
                    {
                        long v1 = value1.ValueAsInteger, v2 = value2.ValueAsInteger;
                        if (!Conversion.isIntegerRange((double)v1 * (double)v2))
                            context.error(XQException.FOAR0002, this,
                                          "integer overflow");
                        return new SingleInteger(v1 * v2);
                    }
                case 16 * T_INT + T_DEC:
                case 16 * T_DEC + T_INT:
                case 16 * T_DEC + T_DEC:
                    // Decimal results are multiplied exactly in decimal when neither operand is a
                    // float or a double.
                    return new SingleDecimal(
                        decimal.Multiply(value1.ValueAsDecimal, value2.ValueAsDecimal));
                case 16 * T_INT + T_FLOAT:
                case 16 * T_DEC + T_FLOAT:
                case 16 * T_FLOAT + T_INT:
                case 16 * T_FLOAT + T_DEC:
                case 16 * T_FLOAT + T_FLOAT:
                    // A float combined with an integer, a decimal or another float yields a float.
                    return new SingleFloat(value1.ValueAsFloat * value2.ValueAsFloat);
                case 16 * T_INT + T_DOUBLE:
                case 16 * T_DEC + T_DOUBLE:
                case 16 * T_FLOAT + T_DOUBLE:
                case 16 * T_DOUBLE + T_INT:
                case 16 * T_DOUBLE + T_DEC:
                case 16 * T_DOUBLE + T_FLOAT:
                case 16 * T_DOUBLE + T_DOUBLE:
                    return new SingleDouble(value1.ValueAsDouble * value2.ValueAsDouble);
                case 16 * T_YM + T_INT:
                case 16 * T_YM + T_DEC:
                case 16 * T_YM + T_FLOAT:
                case 16 * T_YM + T_DOUBLE:
                    // The duration may be on either side. The other operand is always read as a
                    // double, whatever its numeric type.
                    return mulYM(value1.Duration, value2.ValueAsDouble, context);
                case 16 * T_INT + T_YM:
                case 16 * T_DEC + T_YM:
                case 16 * T_FLOAT + T_YM:
                case 16 * T_DOUBLE + T_YM:
                    return mulYM(value2.Duration, value1.ValueAsDouble, context);
                case 16 * T_DT + T_INT:
                case 16 * T_DT + T_DEC:
                case 16 * T_DT + T_FLOAT:
                case 16 * T_DT + T_DOUBLE:
                    return mulDT(value1.Duration, value2.ValueAsDouble, context);
                case 16 * T_INT + T_DT:
                case 16 * T_DEC + T_DT:
                case 16 * T_FLOAT + T_DT:
                case 16 * T_DOUBLE + T_DT:
                    return mulDT(value2.Duration, value1.ValueAsDouble, context);
                default:
                    break;
                }
                // Every pairing not listed above, such as a duration times a duration, is reported
                // as ERRC_BADTYPE.
                context.error(ERRC_BADTYPE, this, "invalid types for operator *");
                return new SingleItem(value1);
            }
            private XQValue mulDT(XQDuration duration, double sc, EvalContext context)
            {
                try {
                    // A NaN scalar reports FOCA0005 and an infinite one reports FODT0002, both
                    // before any computation.
                    if (Double.IsNaN(sc))
                        context.error(XQException.FOCA0005, this, "invalid argument");
                    if (Double.IsInfinity(sc))
                        context.error(XQException.FODT0002, this, "invalid argument");

                    // The scaled result is total seconds times the scalar: 90 seconds (PT1M30S)
                    // times 1.5 gives 135 seconds.
                    return SingleDuration.newDT(XQDuration.newDayTime(duration.TotalSeconds * sc));
                } catch (XQDateTimeException e) {
                    context.error(ERRC_BADTYPE, this, "OOPS " + e);
                    return null;
                }
            }
            private XQValue mulYM(XQDuration duration, double sc, EvalContext context)
            {
                try {
                    if (Double.IsNaN(sc))
                        context.error(XQException.FOCA0005, this, "invalid argument");
                    if (Double.IsInfinity(sc))
                        context.error(XQException.FODT0002, this, "invalid argument");

                    // Total months are scaled and then rounded with halfUp to whole months: 12
                    // months times 1.3 is 15.6, which gives 16, and 2.5 months gives 3.
                    return SingleDuration.newYM(XQDuration.newYearMonth(
                                            (int)Round.Exec.halfUp(duration.TotalMonths * sc)));
                } catch (XQDateTimeException e) {
                    context.error(ERRC_BADTYPE, this, "OOPS " + e);
                    return null;
                }
            }
        }
    }
}
