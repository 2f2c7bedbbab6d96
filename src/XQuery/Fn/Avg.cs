/*
 * Computes the average of a sequence of numbers, or of durations of one kind. Exec reads the first
 * item to choose a running sum: a double, float, decimal or long, or for durations a count of
 * months or seconds. It then adds each later item. When a wider numeric type appears, the sum is
 * moved into a wider accumulator: integer to decimal, float or double; decimal to float or double;
 * float to double. When the input ends, the sum is divided by the item count and returned as a
 * value of the accumulator's type. Empty input gives the empty sequence, and items of the wrong
 * type are reported through the context.
 */
using System;
using System.Qizx.Api.Util;
using System.Qizx.Xdm;
using System.Qizx.XQuery.Op;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
	/// <summary>
	/// Function avg
	/// </summary>
	public class Avg : Function
	{
		internal static Prototype[] protos =
		{
			Prototype.fn ("avg", XQType.ATOM.opt, typeof (Exec))
				.arg ("seq", XQType.ANY)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
		
		public class Exec : Call
		{
			public override XQValue eval (Focus focus, EvalContext context)
			{
				context.at (this);

				XQValue arg1 = args[0] .eval (focus, context);
                // An empty argument yields the empty sequence, not zero, and no division is
                // attempted.
                if (!arg1.Next())
                    return XQValues.Empty;

                XQItem curritem = arg1.Item;
                // 1+
                int card = 1;
                // local variables for collected results:
                double doubleRes = 0.0;
                float floatRes = 0.0f;
                decimal decRes = 0;
                long longRes = 0;
                // resultType selects which of the four local accumulators is live. It changes only
                // by promotion inside the loop, and the old sum is carried across when it does.
                int resultType = curritem.ItemType.quickCode();
                int others;

                switch (resultType) {
                    case XQItemType.Q_DOUBLE:
                    case XQItemType.Q_ANYDOUBLE:
                        doubleRes = curritem.ValueAsDouble;
                        // Q_ANYDOUBLE is folded into Q_DOUBLE so that the loop needs only one
                        // double branch.
                        resultType = XQItemType.Q_DOUBLE;
                        break;
                    case XQItemType.Q_FLOAT:
                        floatRes = curritem.ValueAsFloat;
                        break;
                    case XQItemType.Q_DECIMAL:
                        decRes = curritem.ValueAsDecimal;
                        break;
                    case XQItemType.Q_INTEGER:
                        longRes = curritem.ValueAsInteger;
                        break;
                    case XQItemType.Q_YEARMONTHDURATION:
                        // Year-month durations are summed as whole months in a double, so the
                        // average can be rounded to whole months at the end.
                        doubleRes = curritem.Duration.TotalMonths;
                        break;
                    case XQItemType.Q_DAYTIMEDURATION:
                        doubleRes = curritem.Duration.TotalSeconds;
                        break;
                    default:
                        // A first item that is neither numeric nor a duration is reported as an
                        // invalid argument type.
                        context.invalidArgType(this, 0, curritem.ItemType, null);
                        break;
                }
                // The loop has no exit test. Each branch returns the average as soon as Next
                // reports that the input is exhausted.
                for (;; card++) {
                    switch (resultType) {
                        case XQItemType.Q_DOUBLE:
                            {
                                // Worked example: the input (1.5e0, 2, 4) sums to 7.5 over card 3,
                                // which returns 2.5 as a double.
                                if (!arg1.Next())
                                    return new SingleDouble(doubleRes / card);
                                others = arg1.ItemType.quickCode();
                                // Once the sum is a double, every numeric item, including integers
                                // and decimals, is added as a double.
                                if (XQItemType.isNumeric(others) || others == XQItemType.Q_ANYDOUBLE)
                                    doubleRes += arg1.ValueAsDouble;
                                else
                                    context.incompatibleType(card, "double", this);
                                break;
                            }
                        case XQItemType.Q_FLOAT:
                            {
                                if (!arg1.Next())
                                    return new SingleFloat(floatRes / card);
                                others = arg1.ItemType.quickCode();
                                // A double after floats promotes the sum: the float total plus the
                                // new value goes into doubleRes, and the double branch handles
                                // later items. For example, 1.5f followed by 2.0e0 gives a double
                                // sum of 3.5.
                                if (others == XQItemType.Q_DOUBLE || others == XQItemType.Q_ANYDOUBLE) {
                                    resultType = XQItemType.Q_DOUBLE;
                                    doubleRes = floatRes + arg1.ValueAsDouble;
                                } else if (XQItemType.isNumeric(others))
                                    floatRes += arg1.ValueAsFloat;
                                else
                                    context.incompatibleType(card, "float", this);
                                break;
                            }
                        case XQItemType.Q_DECIMAL:
                            {
                                // The decimal sum is divided by the count through
                                // Conversion.divide.
                                if (!arg1.Next())
                                    return new SingleDecimal(Conversion.divide(decRes, card));
                                others = arg1.ItemType.quickCode();
                                // Decimal promotes to double or float. Integer and decimal items
                                // keep the sum decimal.
                                switch (others) {
                                    case XQItemType.Q_DOUBLE:
                                    case XQItemType.Q_ANYDOUBLE:
                                        resultType = XQItemType.Q_DOUBLE;
                                        doubleRes = Decimal.ToDouble(decRes) + arg1.ValueAsDouble;
                                        break;
                                    case XQItemType.Q_FLOAT:
                                        resultType = others;
                                        floatRes = Decimal.ToSingle(decRes) + arg1.ValueAsFloat;
                                        break;
                                    case XQItemType.Q_INTEGER:
                                    case XQItemType.Q_DECIMAL:
                                        // Integer items are widened to decimal so the sum stays
                                        // exact.
                                        decRes = Decimal.Add(decRes, arg1.ValueAsDecimal);
                                        break;
                                    default:
                                        context.incompatibleType(card, "int", this);
                                        break;
                                }
                                break;
                            }
                        case XQItemType.Q_INTEGER:
                            {
                                if (!arg1.Next())
                                    return new SingleDecimal(Conversion.divide(new decimal(longRes), card));
                                others = arg1.ItemType.quickCode();
                                switch (others) {
                                    case XQItemType.Q_DOUBLE:
                                    case XQItemType.Q_ANYDOUBLE:
                                        resultType = XQItemType.Q_DOUBLE;
                                        // An integer sum met by a double continues as a double.
                                        // For example, (3, 0.5e0) gives 3.5.
                                        doubleRes = longRes + arg1.ValueAsDouble;
                                        break;
                                    case XQItemType.Q_FLOAT:
                                        resultType = others;
                                        floatRes = longRes + arg1.ValueAsFloat;
                                        break;
                                    case XQItemType.Q_DECIMAL:
                                        resultType = others;
                                        // An integer sum met by a decimal is converted to decimal
                                        // before the addition, so later decimals add exactly.
                                        decRes = Decimal.Add(new decimal(longRes), arg1.ValueAsDecimal);
                                        break;
                                    case XQItemType.Q_INTEGER:
                                        longRes += arg1.ValueAsInteger;
                                        break;
                                    default:
                                        context.incompatibleType(card, "int", this);
                                        break;
                                }
                                break;
                            }
                        case XQItemType.Q_YEARMONTHDURATION:
                            {
                                if (!arg1.Next()) {
                                    // The average in months is turned into a whole month count by
                                    // Round.Exec.halfUp. For example, P1M and P2M give 3 months
                                    // over 2, which is 1.5 before rounding.
                                    return new SingleDuration(
                                        XQDuration.newYearMonth((int)Round.Exec.halfUp(doubleRes / card)));
                                }
                                others = arg1.ItemType.quickCode();
                                // Only another year-month duration may follow. A day-time duration
                                // or a number is reported as incompatible.
                                if (others == resultType)
                                    doubleRes += arg1.Duration.TotalMonths;
                                else
                                    context.incompatibleType(card, "yearMonthDuration", this);
                                break;
                            }
                        case XQItemType.Q_DAYTIMEDURATION:
                            {
                                if (!arg1.Next())
                                    return new SingleDuration(XQDuration.newDayTime(doubleRes / card));
                                others = arg1.ItemType.quickCode();
                                if (others == resultType)
                                    doubleRes += arg1.Duration.TotalSeconds;
                                else
                                    context.incompatibleType(card, "dayTimeDuration", this);
                                break;
                            }
                        default:
                            // Reached only when the first item's type matched no case above, so
                            // the loop keeps reporting that type.
                            context.invalidArgType(this, card, arg1.ItemType, null);
                            break;
                    }
                }
			}
		}
	}
}
