/*
 * Sequences that iterate by keeping the current item in a field and answering every accessor, node
 * query and comparison by forwarding to that item. Subclasses move the field forward in Next, so
 * each accessor reflects whatever the last Next produced. QuickIndex walks a fresh copy from
 * BornAgain, leaving the caller's position untouched.
 */
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>Base of sequences: `item` holds the current item, the accessors answer for it.</summary>
    [Serializable]
    public abstract class GenericValue : BaseValue
    {
        /// <summary>
        /// Null until a subclass's Next sets it; the forwarding members below need a current item.
        /// </summary>
        protected XQItem item;

        public override XQItem Item { get { return item; } }
        /// <summary>
        /// Reports the current item's type, which can change from one item to the next.
        /// </summary>
        public override XQItemType ItemType { get { return item.ItemType; } }
        public override ItemType ValueType { get { return item.ValueType; } }
        public override bool IsNode { get { return item.IsNode; } }
        public override Node GetNode() { return item.GetNode(); }
        public override BasicNode GetBasicNode() { return item.GetBasicNode(); }
        public override bool ValueAsBoolean { get { return item.ValueAsBoolean; } }
        public override long ValueAsInteger { get { return item.ValueAsInteger; } }
        public override decimal ValueAsDecimal { get { return item.ValueAsDecimal; } }
        public override double ValueAsDouble { get { return item.ValueAsDouble; } }
        public override float ValueAsFloat { get { return item.ValueAsFloat; } }
        public override string ValueAsString { get { return item.ValueAsString; } }
        public override QName ValueAsQName { get { return item.ValueAsQName; } }
        public override XQDate ValueAsDate { get { return item.ValueAsDate; } }
        public override XQDateTime ValueAsDateTime { get { return item.ValueAsDateTime; } }
        public override XQDateTimeBase ValueAsMoment { get { return item.ValueAsMoment; } }
        public override XQDuration Duration { get { return item.Duration; } }
        public override object Object { get { return item.Object; } }

        public override int CompareTo(XQItem that, ComparisonContext context, int flags)
        {
            // Compares the current item, not the whole sequence.
            return item.CompareTo(that, context, flags);
        }

        /// <summary>The item at a 1-based position, or null.</summary>
        public virtual XQItem QuickIndex(long index)
        {
            // Counting starts at 1 on a restarted copy: index 2 on (a, b, c) returns b; 0, a
            // negative index or one past the end gives null after a full scan.
            XQValue v = BornAgain();
            for (long i = 1; v.Next(); i++)
                if (i == index)
                    return v.Item;
            return null;
        }
    }
}
