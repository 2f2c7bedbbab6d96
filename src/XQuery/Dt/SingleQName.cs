/*
 * Holds an xs:QName whose string form and comparisons are built from its name and namespace.
 */
using System.Qizx.Api;
using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>An xs:QName value.</summary>
    [Serializable]
    public class SingleQName : BaseValue
    {
        private readonly QName value;

        public SingleQName(QName value)
        {
            this.value = value;
            itemType = XQType.QNAME;
        }

        public override QName ValueAsQName { get { return value; } }
        public override object Object { get { return value; } }

        public override string ValueAsString
        {
            get {
                IQName iq = value as IQName;
                // Only an IQName can supply a prefix; without one, or with an empty prefix, the
                // string is the bare name.
                string prefix = iq == null ? null : iq.Prefix;
                return string.IsNullOrEmpty(prefix) ? value.Name : prefix + ":" + value.Name;
            }
        }

        /// <summary>QNames only compare for equality.</summary>
        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            // Order comparisons and comparisons with non-QName items give INCOMPARABLE, so only
            // equality tests succeed.
            if (that.ItemType != XQType.QNAME || (flags & XQItemCompareType.COMPAR_ORDER) != 0)
                return INCOMPARABLE;
            QName other = that.ValueAsQName;
            // The names are equal when they are the same object or when name and namespace match;
            // prefixes are ignored. Any mismatch returns 1, which marks inequality rather than an
            // order.
            return value == other || value.Name == other.Name && value.Namespace == other.Namespace ? 0 : 1;
        }
    }
}
