/*
 * Declares the accessors every item exposes: its type, its node form, conversions to each value
 * kind, and CompareTo. The value comparisons pass the CompareTo result to a Test, after treating a
 * magnitude of 2 (ERROR) as incomparable.
 */
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Xdm;

namespace System.Qizx.XQuery
{
    /// <summary>Accessors of an item (for a sequence: of its current item).</summary>
    public interface XQItem : Item
    {
        /// <summary>
        /// Gives the quick code used by casts and type combining; ValueType is what comparison
        /// error messages print.
        /// </summary>
        XQItemType ItemType { get; }
        ItemType ValueType { get; }
        bool IsNode { get; }
        Node GetNode();
        BasicNode GetBasicNode();
        bool ValueAsBoolean { get; }
        long ValueAsInteger { get; }
        decimal ValueAsDecimal { get; }
        double ValueAsDouble { get; }
        float ValueAsFloat { get; }
        string ValueAsString { get; }
        QName ValueAsQName { get; }
        XQDate ValueAsDate { get; }
        XQDateTime ValueAsDateTime { get; }
        XQDateTimeBase ValueAsMoment { get; }
        XQDuration Duration { get; }
        object Object { get; }
        /// <summary>-1/0/1, or BaseValue.INCOMPARABLE (2); flags are XQItemCompareType bits.</summary>
        int CompareTo(XQItem that, ComparisonContext context, int flags);
    }
}
