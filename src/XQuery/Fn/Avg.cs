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
                int resultType = curritem.ItemType.quickCode();
                int others;

                switch (resultType) {
                    case 4:
                    case 5:
                        doubleRes = curritem.ValueAsDouble;
                        resultType = 4;
                        break;
                    case 3:
                        floatRes = curritem.ValueAsFloat;
                        break;
                    case 2:
                        decRes = curritem.ValueAsDecimal;
                        break;
                    case 1:
                        longRes = curritem.ValueAsInteger;
                        break;
                    case 10:
                        doubleRes = curritem.Duration.TotalMonths;
                        break;
                    case 11:
                        doubleRes = curritem.Duration.TotalSeconds;
                        break;
                    default:
                        context.invalidArgType(this, 0, curritem.ItemType, null);
                        break;
                }
                for (;; card++) {
                    switch (resultType) {
                        case 4: // Double:
                            {
                                if (!arg1.Next())
                                    return new SingleDouble(doubleRes / card);
                                others = arg1.ItemType.quickCode();
                                if (XQItemType.isNumeric(others) || others == 5)
                                    doubleRes += arg1.ValueAsDouble;
                                else
                                    context.incompatibleType(card, "double", this);
                                break;
                            }
                        case 3: // XSFloat:
                            {
                                if (!arg1.Next())
                                    return new SingleFloat(floatRes / card);
                                others = arg1.ItemType.quickCode();
                                if (others == 4 || others == 5) {
                                    resultType = 4;
                                    doubleRes = floatRes + arg1.ValueAsDouble;
                                } else if (XQItemType.isNumeric(others))
                                    floatRes += arg1.ValueAsFloat;
                                else
                                    context.incompatibleType(card, "float", this);
                                break;
                            }
                        case 2: // XSInt/XSDecimal:
                            {
                                if (!arg1.Next())
                                    return new SingleDecimal(Conversion.divide(decRes, card));
                                others = arg1.ItemType.quickCode();
                                switch (others) {
                                    case 4: // Double:
                                    case 5:
                                        resultType = 4;
                                        doubleRes = Decimal.ToDouble(decRes) + arg1.ValueAsDouble;
                                        break;
                                    case 3: // XSFloat:
                                        resultType = others;
                                        floatRes = Decimal.ToSingle(decRes) + arg1.ValueAsFloat;
                                        break;
                                    case 1: // XSInt/XSDecimal:
                                    case 2:
                                        decRes = Decimal.Add(decRes, arg1.ValueAsDecimal);
                                        break;
                                    default:
                                        context.incompatibleType(card, "int", this);
                                        break;
                                }
                                break;
                            }
                        case 1: // XSInt/XSDecimal:
                            {
                                if (!arg1.Next())
                                    return new SingleDecimal(Conversion.divide(new decimal(longRes), card));
                                others = arg1.ItemType.quickCode();
                                switch (others) {
                                    case 4: // Double:
                                    case 5:
                                        resultType = 4;
                                        doubleRes = longRes + arg1.ValueAsDouble;
                                        break;
                                    case 3:
                                        resultType = others;
                                        floatRes = longRes + arg1.ValueAsFloat;
                                        break;
                                    case 2:
                                        resultType = others;
                                        decRes = Decimal.Add(new decimal(longRes), arg1.ValueAsDecimal);
                                        break;
                                    case 1:
                                        longRes += arg1.ValueAsInteger;
                                        break;
                                    default:
                                        context.incompatibleType(card, "int", this);
                                        break;
                                }
                                break;
                            }
                        case 10: // XSYearMonthDuration:
                            {
                                if (!arg1.Next()) {
                                    return new SingleDuration(
                                        XQDuration.newYearMonth((int)Round.Exec.halfUp(doubleRes / card)));
                                }
                                others = arg1.ItemType.quickCode();
                                if (others == resultType)
                                    doubleRes += arg1.Duration.TotalMonths;
                                else
                                    context.incompatibleType(card, "yearMonthDuration", this);
                                break;
                            }
                        case 11: // XSDayTimeDuration:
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
                            context.invalidArgType(this, card, arg1.ItemType, null);
                            break;
                    }
                }
			}
		}
	}
}
