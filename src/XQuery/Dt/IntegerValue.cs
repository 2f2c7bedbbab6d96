/*
 * Gives integer-derived items their conversions, equality, hashing and ordering; subclasses supply
 * the raw long through getValue. The double, float, boolean and string views all come from
 * ValueAsInteger. Item wraps the value in a SingleInteger that keeps this item's type. Object
 * delegates to the IntegerType held in itemType, so that field must hold an IntegerType.
 */
using System.Qizx.Xdm;
using System.Qizx.Util.Basic;
using System.Qizx.Util;
using System.Qizx.Api;

namespace System.Qizx.XQuery.Dt
{
    /**
     * Abstract class to simplify implementation of derived integer items.
     */
    public abstract class IntegerValue : BaseValue
    {
        /** Abstract accessor for actual value.  */
        public abstract long getValue();

        public override XQItem Item {
            get { return new SingleInteger(getValue(), itemType); }
        }
        public override bool ValueAsBoolean {
            get { return ValueAsInteger != 0; }
        }

        public override double ValueAsDouble {
            get { return ValueAsInteger; }
        }

        public override float ValueAsFloat {
            get { return ValueAsInteger; }
        }

        public override string ValueAsString {
            get { return System.Qizx.Xdm.Conversion.ToString(ValueAsInteger); }
        }

        /**
         * Maps the value to an object of the integer type of this item.
         */
        public override object Object {
            get { return ((IntegerType) itemType).convertToObject(getValue()); }
        }

        /// <summary>
        /// Defaults the type to xs:integer; a subclass that sets a derived type must still use an
        /// IntegerType, because Object casts to it.
        /// </summary>
        public IntegerValue()
        {
            itemType = XQType.INTEGER;
        }

        public override bool Equals(object/*XQItem*/ that)
        {
            // Any XQItem is compared through its own ValueAsInteger, and an EvaluationException
            // raised by that conversion gives false rather than an error.
            if (!(that is XQItem))
                return false;
            try {
                return ValueAsInteger == ((XQItem) that).ValueAsInteger;
            } catch (EvaluationException) {
                return false;
            }
        }
        public override int GetHashCode()
        {
            try {
                // The hash goes through hashDouble of the integer value; any exception yields 0.
                return Utils.hashDouble(ValueAsInteger);
            } catch (Exception) {
                return 0;
            }
        }
        //----------------------------------------
        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            // Integers compare exactly as longs and decimals exactly as decimal, which avoids
            // double rounding; every other type goes through compareNumbers on the double value.
            switch (that.ItemType.quickCode()) {
            case XQItemType.Q_INTEGER:
                return ValueAsInteger.CompareTo(that.ValueAsInteger);
            case XQItemType.Q_DECIMAL:
                return new decimal(ValueAsInteger).CompareTo(that.ValueAsDecimal);
            default:
                return compareNumbers(ValueAsDouble, that, context, flags);
            }
        }
    }
}
