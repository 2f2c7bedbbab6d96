/*
 * Holds bytes for base64Binary or hexBinary; the item type picks the string form and limits
 * comparison to equality.
 */
namespace System.Qizx.XQuery.Dt
{
    /// <summary>A binary value (xs:base64Binary or xs:hexBinary).</summary>
    [Serializable]
    public class SingleBinary : BaseValue
    {
        private readonly byte[] value;

        public SingleBinary(byte[] value, XQItemType type)
        {
            this.value = value;
            itemType = type;
        }

        public override object Object { get { return value; } }
        public override string ValueAsString
        {
            // Hex output is upper case; any other type prints as base64.
            get { return itemType == XQType.HEX_BINARY ? Convert.ToHexString(value) : Convert.ToBase64String(value); }
        }

        /// <summary>Binary values only compare for equality.</summary>
        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            // Only the same binary type with a byte[] object qualifies; hex and base64 forms of
            // equal bytes stay incomparable.
            byte[] other = that.ItemType == itemType ? that.Object as byte[] : null;
            if (other == null || (flags & XQItemCompareType.COMPAR_ORDER) != 0)
                return INCOMPARABLE;
            // Any difference gives 1, which means unequal, not greater.
            return ((ReadOnlySpan<byte>) value).SequenceEqual(other) ? 0 : 1;
        }
    }
}
