/*
 * Holds one long for xs:integer or a derived integer type; the type can be passed in and becomes
 * xs:integer when given as null.
 */
namespace System.Qizx.XQuery.Dt
{
    /// <summary>A value of xs:integer or of a type derived from it.</summary>
    [Serializable]
    public class SingleInteger : IntegerValue
    {
        private readonly long value;

        public SingleInteger(long value)
        {
            this.value = value;
        }

        public SingleInteger(long value, XQItemType type)
        {
            this.value = value;
            itemType = type ?? XQType.INTEGER;
        }

        public override long getValue() { return value; }
        /// <summary>
        /// The value serves as its own single item.
        /// </summary>
        public override XQItem Item { get { return this; } }
        public override long ValueAsInteger { get { return value; } }
        /// <summary>
        /// A long converts to decimal exactly, so no range check is needed.
        /// </summary>
        public override decimal ValueAsDecimal { get { return value; } }
    }
}
