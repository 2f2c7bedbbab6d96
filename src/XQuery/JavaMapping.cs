/*
 * Turns .NET objects into items and sequences. convertToItem infers an item from the object's
 * runtime type, then casts it when a requested type needs that. convertToSequence and toSequence
 * spread arrays and other enumerables into one item per non-null element, while strings and byte
 * arrays stay single items. toValue wraps one item as a one-item sequence, or gives the empty
 * sequence for null.
 */
using System.Collections;
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Xdm;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery
{
    /// <summary>Maps .NET objects to items and sequences.</summary>
    public static class JavaMapping
    {
        /// <summary>Converts an object to an item: inferred from the object if type is null, else converted to type.</summary>
        public static XQItem convertToItem(object value, XQItemType type)
        {
            if (value == null)
                return null;
            // Objects that are already items pass through without inference.
            XQItem item = value as XQItem ?? infer(value);
            if (type == null)
                return item;
            // a concrete atomic type gives items of exactly that type; other types accept subtypes
            bool concrete = type.isSubTypeOf(XQType.ATOM) && type != XQType.ATOM && type.members == null;
            // An item is kept when the requested type is not concrete and accepts it; otherwise it
            // is cast. A concrete atomic type therefore forces its exact type even onto an item of
            // a subtype.
            return !concrete && type.acceptsItem(item) ? item : type.cast(item);
        }

        /// <summary>Converts an object (arrays and enumerables give several items) to a sequence.</summary>
        public static XQValue convertToSequence(object value, SequenceType type)
        {
            XQItemType itemType = type == null ? null : type.itemType();
            // A value that is already a sequence is returned as is, and the requested type is not
            // applied.
            if (value is XQValue)
                return (XQValue) value;
            // A byte[] is enumerable, so it is singled out here to become one binary item rather
            // than one item per byte.
            return value is byte[] ? toValue(convertToItem(value, itemType)) : toSequence(value, itemType);
        }

        /// <summary>An enumerable (not a string) gives its non-null items, another object one item.</summary>
        internal static XQValue toSequence(object value, XQItemType itemType)
        {
            if (value == null)
                return XQValues.Empty;
            // A string is enumerable over its chars, so it is excluded here and stays one item.
            if (value is string || !(value is IEnumerable))
                return toValue(convertToItem(value, itemType));
            ArraySequence seq = new ArraySequence(8, null);
            // Null elements are skipped, so an array of three with one null gives two items; every
            // element is converted with the same item type.
            foreach (object o in (IEnumerable) value)
                if (o != null)
                    seq.addItem(convertToItem(o, itemType));
            return seq;
        }

        internal static XQValue toValue(XQItem item)
        {
            if (item == null)
                return XQValues.Empty;
            if (item is XQValue)
                return (XQValue) item;
            // Nodes are wrapped as SingleNode and other items as SingleItem.
            return item is BasicNode ? new SingleNode((BasicNode) item) : new SingleItem(item);
        }

        private static XQItem infer(object v)
        {
            // The tests run in order and the first match wins; narrower integer types carry the
            // item type named for them.
            if (v is bool) return new SingleBoolean((bool) v);
            if (v is long) return new SingleInteger((long) v);
            if (v is int) return new SingleInteger((int) v, XQType.INT);
            if (v is short) return new SingleInteger((short) v, XQType.SHORT);
            if (v is sbyte) return new SingleInteger((sbyte) v, XQType.BYTE);
            if (v is byte) return new SingleInteger((byte) v, XQType.UNSIGNED_BYTE);
            if (v is ushort) return new SingleInteger((ushort) v, XQType.UNSIGNED_SHORT);
            if (v is uint) return new SingleInteger((uint) v, XQType.UNSIGNED_INT);
            // A ulong above long.MaxValue matches no test and ends in the XQTypeException below.
            if (v is ulong && (ulong) v <= long.MaxValue) return new SingleInteger((long) (ulong) v, XQType.UNSIGNED_LONG);
            if (v is double) return new SingleDouble((double) v);
            if (v is float) return new SingleFloat((float) v);
            if (v is decimal) return new SingleDecimal((decimal) v);
            if (v is string) return new SingleString((string) v);
            // A char becomes a one-character string.
            if (v is char) return new SingleString(v.ToString());
            if (v is XQDuration) return new SingleDuration((XQDuration) v);
            if (v is XQDateTime) return new SingleMoment((XQDateTime) v, XQType.DATE_TIME);
            if (v is XQDate) return new SingleMoment((XQDate) v, XQType.DATE);
            if (v is XQTime) return new SingleMoment((XQTime) v, XQType.TIME);
            if (v is QName) return new SingleQName((QName) v);
            if (v is byte[]) return new SingleBinary((byte[]) v, XQType.BASE64_BINARY);
            throw new XQTypeException("cannot convert an object of class " + v.GetType().Name + " to an item");
        }
    }
}
