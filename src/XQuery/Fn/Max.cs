/*
 * Implements fn:max with an optional collation. RT reads the first item to choose the kind of
 * running maximum. Numbers are kept in typed accumulators and promoted as wider types appear:
 * integer to decimal, float or double; decimal to float or double; float to double. Durations are
 * compared by total months or total seconds, strings and anyURI values with the collator, and
 * other moment values through CompareTo with a BasicCompContext. The helpers decimalResult,
 * doubleResult and floatResult return the larger of the next item and the current maximum, and a
 * NaN carries through to the result.
 */
using System;
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Xdm;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Impl;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery.Fn
{
	/// <summary>
	/// Function max
	/// </summary>
	public class Max : Function
	{
		internal static Prototype[] protos = {
			Prototype.fn ("max", XQType.ANY_ATOMIC_TYPE.opt, typeof (RT))
				.arg ("op", XQType.ITEM.star),
			Prototype.fn ("max", XQType.ANY_ATOMIC_TYPE.opt, typeof (RT))
				.arg ("op", XQType.ITEM.star)
				.arg ("collationLiteral", XQType.STRING)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
		
		public class RT : Call
		{
			public override XQValue eval (Focus focus, EvalContext context)
			{
				XQValue s1 = args[0].eval (focus, context);
                // The second argument, when present, gives the collation used for string
                // comparison.
                System.Globalization.CompareInfo collator = getCollator(args.Length < 2 ? null : args[1], focus, context);
				// tmpCtx carries the collator and the implicit timezone. Only the moment-value
				// branch uses it, through CompareTo.
				BasicCompContext tmpCtx = new BasicCompContext (collator, context.ImplicitTimezone);

                // An empty input yields the empty sequence.
                if (!s1.Next())
                    return XQValues.Empty;

                XQItem curritem = s1.Item;
                // 1+
                int card = 1;
                // local variables for collected results:
                double doubleRes = 0.0;
                float floatRes = 0.0f;
                decimal decRes = 0;
                long intRes = 0;
                String strRes = null;
                XQItem otherRes = null;
                int resultType = curritem.ItemType.quickCode();
                int others;

                switch (resultType) {
                    case XQItemType.Q_DOUBLE:
                    case XQItemType.Q_ANYDOUBLE:
                        doubleRes = curritem.ValueAsDouble;
                        // If the first item is NaN, the result is NaN without reading further.
                        if (Double.IsNaN (doubleRes)) {
                            return new SingleDouble (doubleRes);
                        }
                        resultType = XQItemType.Q_DOUBLE;
                        break;
                    case XQItemType.Q_FLOAT:
                        floatRes = curritem.ValueAsFloat;
                        break;
                    case XQItemType.Q_DECIMAL:
                        decRes = curritem.ValueAsDecimal;
                        break;
                    case XQItemType.Q_INTEGER:
                        intRes = curritem.ValueAsInteger;
                        break;
                    case XQItemType.Q_YEARMONTHDURATION:
                        // Year-month durations are tracked as whole months in intRes. Day-time
                        // durations are tracked as seconds in doubleRes.
                        intRes = curritem.Duration.TotalMonths;
                        break;
                    case XQItemType.Q_DAYTIMEDURATION:
                        doubleRes = curritem.Duration.TotalSeconds;
                        break;
                    case XQItemType.Q_STRING:
                    case XQItemType.Q_ANYURI:
                        // Strings and anyURI values share strRes and compare as strings.
                        strRes = curritem.ValueAsString;
                        break;
                    default:
                        // Any other first item is kept whole. Only MomentValue is accepted, and
                        // resultType stays at its type code, so the loop takes the default branch.
                        otherRes = curritem;
                        if (!(otherRes is MomentValue))
                            context.invalidArgType (this, 0, curritem.ItemType, null);
                        break;
                }
                // The loop ends only through the returns in each branch once Next reports that the
                // input is exhausted.
                for (;; card++) {
                    switch (resultType) {
                        case XQItemType.Q_DOUBLE:
                            {
                                if (!s1.Next ())
                                    return new SingleDouble (doubleRes);
                                others = s1.ItemType.quickCode ();
                                if (XQItemType.isNumeric (others) || others == XQItemType.Q_ANYDOUBLE)
                                    doubleRes = doubleResult (s1, doubleRes);
                                else
                                    context.incompatibleType (card, "double", this);
                                break;
                            }
                        case XQItemType.Q_FLOAT:
                            {
                                if (!s1.Next ())
                                    return new SingleFloat (floatRes);
                                others = s1.ItemType.quickCode ();
                                if (others == XQItemType.Q_DOUBLE || others == XQItemType.Q_ANYDOUBLE) {
                                    resultType = XQItemType.Q_DOUBLE;
                                    // A double after floats promotes the maximum. For example,
                                    // 2.5f followed by 3.0e0 gives a double maximum of 3.0.
                                    doubleRes = doubleResult (s1, floatRes);
                                } else if (XQItemType.isNumeric (others))
                                    floatRes = floatResult (s1, floatRes);
                                else
                                    context.incompatibleType (card, "float", this);
                                break;
                            }
                        case XQItemType.Q_DECIMAL:
                            {
                                if (!s1.Next ())
                                    return new SingleDecimal (decRes);
                                others = s1.ItemType.quickCode ();
                                switch (others) {
                                    case XQItemType.Q_DOUBLE:
                                    case XQItemType.Q_ANYDOUBLE:
                                        resultType = XQItemType.Q_DOUBLE;
                                        doubleRes = doubleResult (s1,
                                            Decimal.ToDouble (decRes));
                                        break;
                                    case XQItemType.Q_FLOAT:
                                        resultType = others;
                                        // A float after a decimal maximum moves the comparison to
                                        // float, and later items follow the float branch.
                                        floatRes = floatResult (s1,
                                            Decimal.ToSingle (decRes));
                                        break;
                                    case XQItemType.Q_INTEGER:
                                    case XQItemType.Q_DECIMAL:
                                        // Integers and decimals are both read as decimals, so the
                                        // maximum stays exact.
                                        decRes = decimalResult (s1, decRes);
                                        break;
                                    default:
                                        context.incompatibleType (card, "int", this);
                                        break;
                                }
                                break;
                            }
                        case XQItemType.Q_INTEGER:
                            {
                                if (!s1.Next ())
                                    return new SingleInteger (intRes);
                                others = s1.ItemType.quickCode ();
                                switch (others) {
                                    case XQItemType.Q_DOUBLE:
                                    case XQItemType.Q_ANYDOUBLE:
                                        resultType = XQItemType.Q_DOUBLE;
                                        // For example, (3, 7.5e0) switches to double and yields
                                        // 7.5.
                                        doubleRes = doubleResult (s1, intRes);
                                        break;
                                    case XQItemType.Q_FLOAT:
                                        resultType = others;
                                        floatRes = floatResult (s1, intRes);
                                        break;
                                    case XQItemType.Q_DECIMAL:
                                        resultType = others;
                                        // For example, (3, 2.5) compares 2.5 with 3 as decimals
                                        // and yields 3 as a decimal.
                                        decRes = decimalResult (s1, new decimal (intRes));
                                        break;
                                    case XQItemType.Q_INTEGER:
                                        intRes = Math.Max (intRes, s1.ValueAsInteger);
                                        break;
                                    default:
                                        context.incompatibleType (card, "int", this);
                                        break;
                                }
                                break;
                            }
                        case XQItemType.Q_YEARMONTHDURATION:
                            {
                                if (!s1.Next ())
                                    return new SingleDuration (XQDuration.newYearMonth ((int)intRes));

                                others = s1.ItemType.quickCode ();
                                if (others == resultType)
                                    intRes = Math.Max (intRes, s1.Duration.TotalMonths);
                                else
                                    context.incompatibleType (card, "yearMonthDuration", this);
                                break;
                            }
                        case XQItemType.Q_DAYTIMEDURATION:
                            {
                                if (!s1.Next ())
                                    return new SingleDuration (XQDuration.newDayTime (doubleRes));

                                others = s1.ItemType.quickCode ();
                                if (others == resultType)
                                    doubleRes = Math.Max (doubleRes, s1.Duration.TotalSeconds);
                                else
                                    context.incompatibleType (card, "dayTimeDuration", this);
                                break;
                            }
                        case XQItemType.Q_ANYURI:
                        case XQItemType.Q_STRING:
                            {
                                if (!s1.Next ())
                                    return new SingleString (strRes);
                                others = s1.ItemType.quickCode ();
                                // Strings and anyURI values may be mixed. The result is always
                                // returned as a string.
                                if (others != XQItemType.Q_STRING && others != XQItemType.Q_ANYURI)
                                    context.incompatibleType (card, "string", this);
                                String val2 = s1.ValueAsString;
                                // Ties keep the earlier value, because only a strictly greater
                                // comparison replaces strRes.
                                if (StringValue.compare (val2, strRes, collator) > 0)
                                    strRes = val2;
                                break;
                            }
                        // Moment values: every later item must have exactly the first item's type
                        // code, so a date among dateTimes is reported as incompatible.
                        default: // temporal
                            {
                                if (!s1.Next ())
                                    return new SingleItem (otherRes);
                                others = s1.ItemType.quickCode ();
                                if (! (others == resultType))
                                    context.incompatibleType (card, "current item", this);
                                XQItem val2 = s1.Item;
                                // Values that the comparison context cannot order return
                                // INCOMPARABLE, which is reported as incompatible.
                                int res = val2.CompareTo (otherRes, tmpCtx, XQItemCompareType.COMPAR_VALUE);
                                if (res == BaseValue.INCOMPARABLE)
                                    context.incompatibleType (card, "current item", this);
                                if (res > 0)
                                    otherRes = val2;
                                break;
                            }
                    }
                }
			}

            /// <summary>
            /// On a tie the current maximum is kept, because CompareTo must be strictly positive to
            /// switch.
            /// </summary>
            protected internal virtual decimal decimalResult(XQValue v, decimal decRes)
            {
                decimal tmpdec = v.ValueAsDecimal;
                return tmpdec.CompareTo(decRes) > 0 ? tmpdec : decRes;
            }

            /// <summary>
            /// A NaN item is returned at once. Once doubleRes is NaN, the &gt; test is always
            /// false, so NaN stays the maximum for the rest of the input.
            /// </summary>
            protected internal virtual double doubleResult(XQValue v, double doubleRes)
            {
                double tmpd = v.ValueAsDouble;
                if (double.IsNaN(tmpd))
                    return tmpd;
                return tmpd > doubleRes ? tmpd : doubleRes;
            }

            /// <summary>
            /// NaN is handled as in doubleResult. A NaN float that is later promoted to double also
            /// stays NaN.
            /// </summary>
            protected internal virtual float floatResult(XQValue v, float floatRes)
            {
                float tmpf = v.ValueAsFloat;
                if (float.IsNaN(tmpf))
                    return tmpf;
                return tmpf > floatRes ? tmpf : floatRes;
            }
        }
	}
}
