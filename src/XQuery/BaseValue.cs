/*
 * Default behaviour for single-item values: Next succeeds once and Item is the value itself, while
 * every typed accessor throws a conversion error until a subclass overrides it. Subclasses set
 * itemType, which the error messages and comparisons read. The static compare helpers give the
 * three-way and NaN-aware results that numeric CompareTo overrides build on, with compareNumbers
 * choosing between them from the flags and context.
 */
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Xdm;

namespace System.Qizx.XQuery
{
    /// <summary>
    /// Base of values. By default a value is a single item: Next() is true once. Accessors that
    /// cannot convert throw XQTypeException.
    /// </summary>
    [Serializable]
    public abstract class BaseValue : XQValue
    {
        /// <summary>CompareTo result for values that cannot be compared (= Comparison.ERROR).</summary>
        public const int INCOMPARABLE = 2;
        /// <summary>compare(double,double) result when a NaN is involved: every test but 'ne' fails.</summary>
        private const int UNORDERED = 3;

        protected XQItemType itemType;
        /// <summary>
        /// Set by the first Next; BornAgain clears it on its copy so iteration can restart without
        /// touching this one.
        /// </summary>
        private bool started;

        public virtual bool Next()
        {
            if (started)
                return false;
            return started = true;
        }

        public virtual XQItem Item { get { return this; } }

        public virtual XQValue BornAgain()
        {
            // MemberwiseClone is shallow: the copy shares referenced fields and differs only in
            // its started flag.
            BaseValue copy = (BaseValue) MemberwiseClone();
            copy.started = false;
            return copy;
        }

        public virtual XQItemType ItemType { get { return itemType; } }
        public virtual ItemType ValueType { get { return ItemType; } }
        public virtual bool IsNode { get { return false; } }
        public virtual Node GetNode() { throw new XQTypeException("XPTY0020", "not a node: " + ItemType); }
        public virtual BasicNode GetBasicNode() { throw new XQTypeException("XPTY0020", "not a node: " + ItemType); }

        protected XQTypeException cannot(string what)
        {
            // Shared by the accessors below so each failing conversion names both the source type
            // and the target.
            return new XQTypeException("cannot convert " + ItemType + " to " + what);
        }

        public virtual bool ValueAsBoolean { get { throw cannot("xs:boolean"); } }
        public virtual long ValueAsInteger { get { throw cannot("xs:integer"); } }
        public virtual decimal ValueAsDecimal { get { throw cannot("xs:decimal"); } }
        public virtual double ValueAsDouble { get { throw cannot("xs:double"); } }
        public virtual float ValueAsFloat { get { throw cannot("xs:float"); } }
        public virtual string ValueAsString { get { throw cannot("xs:string"); } }
        public virtual QName ValueAsQName { get { throw cannot("xs:QName"); } }
        public virtual XQDate ValueAsDate { get { throw cannot("xs:date"); } }
        public virtual XQDateTime ValueAsDateTime { get { throw cannot("xs:dateTime"); } }
        public virtual XQDateTimeBase ValueAsMoment { get { throw cannot("a date/time"); } }
        public virtual XQDuration Duration { get { throw cannot("xs:duration"); } }
        public virtual object Object { get { throw cannot("an object"); } }

        public virtual int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            // Subclasses override this; a value that doesn't stays incomparable with everything.
            return INCOMPARABLE;
        }

        public override string ToString()
        {
            try {
                return ValueAsString;
            } catch (Exception) { // no current item, or no string value
                // Falls back to the runtime type name when there is no string value.
                return base.ToString();
            }
        }

        public static int compare(double a, double b)
        {
            // With NaN none of <, > or == holds, so the result is UNORDERED, e.g. compare(NaN, 1)
            // = 3.
            return a < b ? -1 : a > b ? 1 : a == b ? 0 : UNORDERED;
        }

        /// <summary>Ordering compare: NaN sorts like the empty sequence, first or last.</summary>
        public static int compare(double a, double b, bool emptyGreatest)
        {
            bool na = double.IsNaN(a), nb = double.IsNaN(b);
            // One NaN: with emptyGreatest false, compare(NaN, 1) = -1 and compare(1, NaN) = 1;
            // true flips both; two NaNs are equal.
            if (na || nb)
                return na && nb ? 0 : (na ^ emptyGreatest) ? -1 : 1;
            return compare(a, b);
        }

        /// <summary>Numeric comparison of a double with another item (promotion to double).</summary>
        protected static int compareNumbers(double value, XQItem that, ComparisonContext context, int flags)
        {
            int code = that.ItemType.quickCode();
            bool valueComp = (flags & XQItemCompareType.COMPAR_VALUE) != 0;
            // A non-numeric code is incomparable, except Q_ANYDOUBLE in an ordering comparison.
            if (!XQItemType.isNumeric(code) && (code != XQItemType.Q_ANYDOUBLE || valueComp))
                return INCOMPARABLE;
            // Value comparisons and a missing context use plain compare, so NaN stays UNORDERED
            // rather than being sorted.
            if (context == null || valueComp)
                return compare(value, that.ValueAsDouble);
            return compare(value, that.ValueAsDouble, context.emptyGreatest());
        }
    }
}
