/*
 * Item types for xs:integer and its subtypes, each with a long range and a .NET type picked from
 * its name.
 */
namespace System.Qizx.XQuery.Dt
{
    /// <summary>xs:integer and its derived types, with value bounds.</summary>
    [Serializable]
    public class IntegerType : XQItemType
    {
        private readonly long lower, upper;
        private readonly Type clrType;

        /// <summary>
        /// All share quick code Q_INTEGER; any name without a case below, such as long, maps to
        /// long.
        /// </summary>
        internal IntegerType(string name, XQItemType parent, long lower, long upper)
            : base(name, parent, Q_INTEGER)
        {
            this.lower = lower;
            this.upper = upper;
            switch (name) {
            case "int": clrType = typeof(int); break;
            case "short": clrType = typeof(short); break;
            case "byte": clrType = typeof(sbyte); break;
            case "unsignedLong": clrType = typeof(ulong); break;
            case "unsignedInt": clrType = typeof(uint); break;
            case "unsignedShort": clrType = typeof(ushort); break;
            case "unsignedByte": clrType = typeof(byte); break;
            default: clrType = typeof(long); break;
            }
        }

        public virtual long lowerBound() { return lower; }
        public virtual long upperBound() { return upper; }

        internal override Type objectClass() { return clrType; }

        /// <summary>Maps a value to the .NET integral type of this type (e.g. short for xs:short).</summary>
        public virtual object convertToObject(long value)
        {
            // ChangeType throws OverflowException when the value doesn't fit, e.g. 40000 for
            // xs:short or -1 for xs:unsignedLong; 5 for xs:short gives a boxed short 5.
            return Convert.ChangeType(value, clrType);
        }
    }
}
