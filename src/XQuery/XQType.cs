/*
 * Defines the static type model: XQItemType singletons for the predefined node and atomic types,
 * plus a name table that findItemType reads for names in the XML Schema namespace. Each constant
 * names its parent type, and most chains lead up to ITEM. The constants are built in declaration
 * order during static initialization, so a constant can only name as its parent one declared above
 * it. Occurrence is an int code shared by every XQType, and the static isOptional and isRepeatable
 * helpers decode it. unionWith merges two static types into one by picking a common item type and
 * recomputing the occurrence.
 */
using System.Collections.Generic;
using System.Qizx.Api;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Op;
using System.Qizx.Xdm;

namespace System.Qizx.XQuery
{
    /// <summary>
    /// A static type: an item type with an occurrence. Holds the predefined item types.
    /// Occurrence codes: 0 '?', 1 exactly one, 2 '*', 3 '+'.
    /// </summary>
    [Serializable]
    public abstract class XQType
    {
        internal const string XSD = System.Qizx.Util.NamespaceContext.XSD;
        // must precede the type constants: their constructors register here
        private static readonly Dictionary<string, XQItemType> byName = new Dictionary<string, XQItemType>();

        public static readonly XQItemType ITEM = new XQItemType("item()", null, 0);
        /// <summary>
        /// ANY and NONE get their occurrence codes, 2 and 0, from object initializers that run
        /// after construction.
        /// </summary>
        public static readonly XQItemType ANY = new XQItemType("item()*", null, 0) { occurrence = 2 };
        public static readonly XQItemType NONE = new XQItemType("empty-sequence()", null, 0) { occurrence = 0 };
        /// <summary>
        /// Every node kind below takes NODE as its parent along with the matching XdmNodeType; NODE
        /// itself passes null instead.
        /// </summary>
        public static readonly XQItemType NODE = new NodeType("node()", ITEM, null);
        public static readonly XQItemType DOCUMENT = new NodeType("document-node()", NODE, XdmNodeType.Document);
        public static readonly XQItemType ELEMENT = new NodeType("element()", NODE, XdmNodeType.Element);
        internal static readonly XQItemType ATTRIBUTE = new NodeType("attribute()", NODE, XdmNodeType.Attribute);
        internal static readonly XQItemType NAMESPACE = new NodeType("namespace-node()", NODE, XdmNodeType.Namespace);
        internal static readonly XQItemType TEXT = new NodeType("text()", NODE, XdmNodeType.Text);
        internal static readonly XQItemType COMMENT = new NodeType("comment()", NODE, XdmNodeType.Comment);
        internal static readonly XQItemType PI = new NodeType("processing-instruction()", NODE, XdmNodeType.ProcessingInstruction);

        public static readonly XQItemType ANY_ATOMIC_TYPE = new XQItemType("anyAtomicType", ITEM, 0);
        /// <summary>
        /// ATOM is the same object as ANY_ATOMIC_TYPE, not a second type, so a reference comparison
        /// against either name matches.
        /// </summary>
        public static readonly XQItemType ATOM = ANY_ATOMIC_TYPE;
        public static readonly XQItemType UNTYPED_ATOMIC = new XQItemType("untypedAtomic", ATOM, XQItemType.Q_ANYDOUBLE);
        public static readonly XQItemType STRING = new XQItemType("string", ATOM, XQItemType.Q_STRING);
        public static readonly XQItemType NORMALIZED_STRING = new XQItemType("normalizedString", STRING, XQItemType.Q_STRING);
        public static readonly XQItemType TOKEN = new XQItemType("token", NORMALIZED_STRING, XQItemType.Q_STRING);
        public static readonly XQItemType LANGUAGE = new XQItemType("language", TOKEN, XQItemType.Q_STRING);
        public static readonly XQItemType NMTOKEN = new XQItemType("NMTOKEN", TOKEN, XQItemType.Q_STRING);
        internal static readonly XQItemType NAME = new XQItemType("Name", TOKEN, XQItemType.Q_STRING);
        public static readonly XQItemType NCNAME = new NCNameType();
        public static readonly XQItemType BOOLEAN = new XQItemType("boolean", ATOM, XQItemType.Q_BOOLEAN);
        public static readonly XQItemType DECIMAL = new XQItemType("decimal", ATOM, XQItemType.Q_DECIMAL);
        /// <summary>
        /// IntegerType takes the bounds of its value range as longs; for example, byte is given
        /// sbyte.MinValue and sbyte.MaxValue, -128 and 127.
        /// </summary>
        public static readonly XQItemType INTEGER = new IntegerType("integer", DECIMAL, long.MinValue, long.MaxValue);
        public static readonly XQItemType NON_POSITIVE_INTEGER = new IntegerType("nonPositiveInteger", INTEGER, long.MinValue, 0);
        public static readonly XQItemType NEGATIVE_INTEGER = new IntegerType("negativeInteger", NON_POSITIVE_INTEGER, long.MinValue, -1);
        public static readonly XQItemType LONG = new IntegerType("long", INTEGER, long.MinValue, long.MaxValue);
        public static readonly XQItemType INT = new IntegerType("int", LONG, int.MinValue, int.MaxValue);
        public static readonly XQItemType SHORT = new IntegerType("short", INT, short.MinValue, short.MaxValue);
        public static readonly XQItemType BYTE = new IntegerType("byte", SHORT, sbyte.MinValue, sbyte.MaxValue);
        public static readonly XQItemType NON_NEGATIVE_INTEGER = new IntegerType("nonNegativeInteger", INTEGER, 0, long.MaxValue);
        public static readonly XQItemType UNSIGNED_LONG = new IntegerType("unsignedLong", NON_NEGATIVE_INTEGER, 0, long.MaxValue);
        public static readonly XQItemType UNSIGNED_INT = new IntegerType("unsignedInt", UNSIGNED_LONG, 0, uint.MaxValue);
        public static readonly XQItemType UNSIGNED_SHORT = new IntegerType("unsignedShort", UNSIGNED_INT, 0, ushort.MaxValue);
        public static readonly XQItemType UNSIGNED_BYTE = new IntegerType("unsignedByte", UNSIGNED_SHORT, 0, byte.MaxValue);
        public static readonly XQItemType POSITIVE_INTEGER = new IntegerType("positiveInteger", NON_NEGATIVE_INTEGER, 1, long.MaxValue);
        public static readonly XQItemType FLOAT = new XQItemType("float", ATOM, XQItemType.Q_FLOAT);
        public static readonly XQItemType DOUBLE = new XQItemType("double", ATOM, XQItemType.Q_DOUBLE);
        /// <summary>
        /// NUMERIC and MOMENT list their member types in members, which groups under one name types
        /// that are not related through parent links.
        /// </summary>
        public static readonly XQItemType NUMERIC = new XQItemType("numeric", ATOM, 0) { members = new[] { DECIMAL, FLOAT, DOUBLE } };
        public static readonly XQItemType DURATION = new XQItemType("duration", ATOM, XQItemType.Q_DURATION);
        public static readonly XQItemType YEAR_MONTH_DURATION = new XQItemType("yearMonthDuration", DURATION, XQItemType.Q_YEARMONTHDURATION);
        public static readonly XQItemType DAY_TIME_DURATION = new XQItemType("dayTimeDuration", DURATION, XQItemType.Q_DAYTIMEDURATION);
        public static readonly XQItemType DATE_TIME = new XQItemType("dateTime", ATOM, XQItemType.Q_DATETIME);
        public static readonly XQItemType DATE = new XQItemType("date", ATOM, XQItemType.Q_DATE);
        public static readonly XQItemType TIME = new XQItemType("time", ATOM, XQItemType.Q_TIME);
        public static readonly XQItemType G_YEAR = new XQItemType("gYear", ATOM, 0);
        public static readonly XQItemType G_YEAR_MONTH = new XQItemType("gYearMonth", ATOM, 0);
        public static readonly XQItemType G_MONTH = new XQItemType("gMonth", ATOM, 0);
        public static readonly XQItemType G_MONTH_DAY = new XQItemType("gMonthDay", ATOM, 0);
        public static readonly XQItemType G_DAY = new XQItemType("gDay", ATOM, 0);
        public static readonly XQItemType MOMENT = new XQItemType("moment", ATOM, 0)
            { members = new[] { DATE_TIME, DATE, TIME, G_YEAR, G_YEAR_MONTH, G_MONTH, G_MONTH_DAY, G_DAY } };
        public static readonly XQItemType ANYURI = new XQItemType("anyURI", ATOM, XQItemType.Q_ANYURI);
        public static readonly XQItemType BASE64_BINARY = new XQItemType("base64Binary", ATOM, 0);
        public static readonly XQItemType HEX_BINARY = new XQItemType("hexBinary", ATOM, 0);
        public static readonly XQItemType QNAME = new XQItemType("QName", ATOM, 0);

        private static QName untypedAtomicName;
        /// <summary>The name xs:untypedAtomic.</summary>
        public static QName untypedAtomic
        {
            // The name is built on first access and cached; until then the field is null.
            get { return untypedAtomicName ?? (untypedAtomicName = IQName.GetQName(XSD, "untypedAtomic")); }
        }

        /// <summary>
        /// A name is added only if it is absent, so the first type registered under a local name
        /// keeps it and later duplicates are dropped silently; the lock guards the shared
        /// dictionary.
        /// </summary>
        internal static void register(string localName, XQItemType type)
        {
            lock (byName)
                if (!byName.ContainsKey(localName))
                    byName[localName] = type;
        }

        /// <summary>Finds a predefined type by its name in the XML Schema namespace (null if unknown).</summary>
        public static XQItemType findItemType(QName name)
        {
            XQItemType type;
            // Only names in the XML Schema namespace are looked up. A null name or any other
            // namespace yields null without touching the table, and the lookup itself uses only
            // the local name.
            if (name == null || name.Namespace != XSD)
                return null;
            lock (byName)
                return byName.TryGetValue(name.Name, out type) ? type : null;
        }

        /// <summary>
        /// Codes 0 ('?') and 2 ('*') admit an empty sequence; codes 2 and 3 ('+') admit more than
        /// one item.
        /// </summary>
        public static bool isOptional(int occ) { return occ == 0 || occ == 2; }
        public static bool isRepeatable(int occ) { return occ == 2 || occ == 3; }

        public abstract XQItemType itemType();
        public abstract Api.ItemType ItemType { get; }
        public abstract int Occurrence { get; }
        /// <summary>
        /// The instance versions decode this type's Occurrence with the static helpers.
        /// </summary>
        public virtual bool isOptional() { return isOptional(Occurrence); }
        public virtual bool isRepeatable() { return isRepeatable(Occurrence); }

        public abstract bool accepts(XQType valueType);
        public abstract bool acceptsItem(XQItem item);
        public abstract Api.ItemType GetSuperType();
        public abstract bool IsSubTypeOf(Api.ItemType type);
        public abstract XQValue convertFromObject(object obj);
        public abstract object convertToObject(Expression expr, Focus focus, EvalContext context);
        public abstract string toString(BasicStaticContext ctx);

        /// <summary>
        /// Type of a value that is this or the other (alternative = true), or of both concatenated.
        /// </summary>
        public virtual XQType unionWith(XQType type, bool alternative)
        {
            // A null argument counts as no other type and leaves this type unchanged.
            if (type == null)
                return this;
            XQItemType t1 = itemType(), t2 = type.itemType();
            int o1 = Occurrence, o2 = type.Occurrence;
            // NONE stands for the empty sequence and adds no item type, so the other side's item
            // type is kept as is; only two empties give NONE.
            if (t1 == NONE && t2 == NONE)
                return NONE;
            XQItemType common = t1 == NONE ? t2 : t2 == NONE ? t1 : t1.commonSuperType(t2);
            bool opt, rep;
            if (alternative) {
                // For an alternative, the result can be empty if either side can, and can repeat
                // if either side can. For example, xs:string (1) or empty gives occurrence 0, that
                // is string?.
                opt = t1 == NONE || t2 == NONE || isOptional(o1) || isOptional(o2);
                rep = isRepeatable(o1) || isRepeatable(o2);
            } else {
                // For a concatenation, the result is empty only if both sides can be empty. It
                // holds several items whenever both sides are non-empty types or either side
                // repeats. For example, string (1) followed by integer (1) gives occurrence 3.
                opt = (t1 == NONE || isOptional(o1)) && (t2 == NONE || isOptional(o2));
                rep = t1 != NONE && t2 != NONE || isRepeatable(o1) || isRepeatable(o2);
            }
            // The two flags fold back into a code: repeatable and optional gives 2, repeatable
            // only gives 3, optional only gives 0, and neither gives 1.
            int occ = rep ? (opt ? 2 : 3) : (opt ? 0 : 1);
            // ANY already carries its own occurrence 2, so ITEM is used instead to carry the
            // occurrence computed here.
            if (common == ANY)
                common = ITEM;
            // Exactly one item needs no wrapper; any other occurrence wraps the item type in a
            // SequenceType.
            return occ == 1 ? (XQType) common : new SequenceType(common, occ);
        }
    }
}
