/*
 * A boolean item that converts to 1 or 0 numerically and to true or false as text, and orders
 * false before true.
 */
namespace System.Qizx.XQuery.Dt
{
    /// <summary>An xs:boolean value.</summary>
    [Serializable]
    public class SingleBoolean : BaseValue
    {
        private readonly bool value;

        public SingleBoolean(bool value)
        {
            this.value = value;
            itemType = XQType.BOOLEAN;
        }

        public override bool ValueAsBoolean { get { return value; } }
        public override string ValueAsString { get { return value ? "true" : "false"; } }
        /// <summary>
        /// Each numeric accessor maps true to 1 and false to 0.
        /// </summary>
        public override long ValueAsInteger { get { return value ? 1 : 0; } }
        public override decimal ValueAsDecimal { get { return value ? 1 : 0; } }
        public override double ValueAsDouble { get { return value ? 1 : 0; } }
        public override float ValueAsFloat { get { return value ? 1 : 0; } }
        public override object Object { get { return value; } }

        public override bool Equals(object that)
        {
            // Equality depends on the value only, matching GetHashCode below.
            return that is SingleBoolean && ((SingleBoolean) that).value == value;
        }

        public override int GetHashCode()
        {
            return value ? 1 : 0;
        }

        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            // Only items whose type code is boolean compare; a number, even 1, is incomparable.
            if (that.ItemType.quickCode() != XQItemType.Q_BOOLEAN)
                return INCOMPARABLE;
            bool b = that.ValueAsBoolean;
            // false < true: comparing true with false returns 1, and false with true returns -1.
            return value == b ? 0 : value ? 1 : -1;
        }
    }
}
