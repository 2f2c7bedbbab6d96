/*
 * Models item types as a tree linked through parent, with optional member lists for union-like
 * types. It supplies subtype tests, casts between atomic types, and the mapping of items to and
 * from .NET objects. Each type's quick code drives the switches in cast and objectClass and the
 * effective boolean value in Expression. Named types register themselves on construction, and each
 * type carries ready-made ? and * sequence types. cast picks a branch by target code and then by
 * source code, and any pair left unhandled ends in XQTypeException.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Xdm;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery
{
    /// <summary>An item type: a node kind, an atomic type, item() ...</summary>
    [Serializable]
    public class XQItemType : XQType, Api.ItemType
    {
        /// <summary>
        /// Codes run from 1 to 15 with 7 unused, so two of them fit Expression.combinedTypes
        /// without clashing. isNumeric covers 1 to 4 only, so Q_ANYDOUBLE (5) is not numeric.
        /// </summary>
        public const int Q_INTEGER = 1, Q_DECIMAL = 2, Q_FLOAT = 3, Q_DOUBLE = 4, Q_ANYDOUBLE = 5,
            Q_STRING = 6, Q_BOOLEAN = 8, Q_DURATION = 9, Q_YEARMONTHDURATION = 10,
            Q_DAYTIMEDURATION = 11, Q_DATETIME = 12, Q_DATE = 13, Q_ANYURI = 14, Q_TIME = 15;

        /// <summary>
        /// A name containing '(' marks a display form: it is not registered, and ToString prints it
        /// without a prefix.
        /// </summary>
        private readonly string name; // xs local name, or a display form like "item()"
        /// <summary>
        /// The parent link is the chain walked by isSubTypeOf and commonSuperType; a null parent
        /// ends it.
        /// </summary>
        private readonly XQItemType parent;
        private readonly int code;
        internal int occurrence = 1;
        /// <summary>
        /// When set, a type accepts a subtype of any member, and its own parent chain is not
        /// consulted.
        /// </summary>
        internal XQItemType[] members; // for union-like types (numeric, moment)

        /// <summary>This type with occurrence '?'.</summary>
        public readonly SequenceType opt;
        /// <summary>This type with occurrence '*'.</summary>
        public readonly SequenceType star;

        protected internal XQItemType(string name, XQItemType parent, int quickCode)
        {
            this.name = name;
            this.parent = parent;
            this.code = quickCode;
            // Only names without '(' are passed to register.
            if (name.IndexOf('(') < 0)
                register(name, this);
            // Builds the ? and * sequence types once, so every use of this type's opt and star
            // shares the same instances.
            opt = new SequenceType(this, 0);
            star = new SequenceType(this, 2);
        }

        public static bool isNumeric(int quickCode)
        {
            return quickCode >= Q_INTEGER && quickCode <= Q_DOUBLE;
        }

        public virtual int quickCode() { return code; }
        public virtual string ShortName { get { return name; } }
        /// <summary>
        /// Named types print with the xs: prefix, e.g. a name "decimal" prints as xs:decimal, while
        /// "item()" prints unchanged.
        /// </summary>
        public override string ToString() { return name.IndexOf('(') >= 0 ? name : "xs:" + ShortName; }
        public override string toString(BasicStaticContext ctx)
        {
            // Uses the prefix bound to the XML Schema namespace in the context. No binding, or a
            // display form, falls back to ToString; an empty prefix gives the bare name, and any
            // other prefix gives prefix:name.
            string prefix = ctx == null ? null : ctx.InScopeNamespaces.getPrefix(System.Qizx.Util.NamespaceContext.XSD);
            if (prefix == null || name.IndexOf('(') >= 0)
                return ToString();
            return prefix.Length == 0 ? ShortName : prefix + ":" + ShortName;
        }

        public override XQItemType itemType() { return this; }
        public override Api.ItemType ItemType { get { return this; } }
        public override int Occurrence { get { return occurrence; } }
        public override Api.ItemType GetSuperType() { return parent; }

        public virtual bool isSubTypeOf(XQItemType t)
        {
            // Checks in order: null is never a supertype; NONE is below every type, and every type
            // is below ITEM and ANY; a type with members matches if any member does. Otherwise the
            // parent chain is searched starting from this type, so a type is its own subtype.
            if (t == null)
                return false;
            if (this == NONE || t == ITEM || t == ANY)
                return true;
            if (t.members != null) {
                foreach (XQItemType m in t.members)
                    if (isSubTypeOf(m))
                        return true;
                return false;
            }
            for (XQItemType p = this; p != null; p = p.parent)
                if (p == t)
                    return true;
            return false;
        }

        public override bool IsSubTypeOf(Api.ItemType type) { return isSubTypeOf(type as XQItemType); }

        internal XQItemType commonSuperType(XQItemType t)
        {
            // Returns the nearest ancestor of this type, itself included, that t falls under, e.g.
            // this itself when t is a subtype of this; ITEM is the fallback when no ancestor
            // matches.
            for (XQItemType p = this; p != null; p = p.parent)
                if (t.isSubTypeOf(p))
                    return p;
            return ITEM;
        }

        public override bool accepts(XQType valueType)
        {
            // A null value type, or one without an item type, is never accepted.
            XQItemType v = valueType == null ? null : valueType.itemType();
            return v != null && v.isSubTypeOf(this);
        }

        public override bool acceptsItem(XQItem item)
        {
            return item != null && item.ItemType != null && item.ItemType.isSubTypeOf(this);
        }

        private static EvaluationException invalid(object value, XQItemType type)
        {
            return new EvaluationException("FORG0001", "invalid value '" + value + "' for type " + type);
        }

        /// <summary>Converts an item to this type (the XQuery cast).</summary>
        public virtual XQItem cast(XQItem value)
        {
            // An empty argument casts to empty.
            if (value == null)
                return null;
            // Nodes are atomized to a single atom only when the target is atomic; node targets
            // keep the node.
            if (value.IsNode && isSubTypeOf(ATOM))
                value = Atomizer.ToSingleAtom(value);
            XQItemType src = value.ItemType;
            // An identical type short-circuits and returns the same item.
            if (src == this)
                return value;
            int sc = src.quickCode();
            // Strings and Q_ANYDOUBLE items are parsed from their trimmed lexical form s; other
            // sources convert from their typed value.
            bool text = sc == Q_STRING || sc == Q_ANYDOUBLE;
            string s = text ? value.ValueAsString.Trim() : null;
            try {
                // Each case either returns or breaks; a break means the source kind has no
                // conversion to this target and ends at the XQTypeException below.
                switch (code) {
                case Q_STRING:
                    // Any source can become a string; string-derived targets are normalized and
                    // checked by checkString.
                    return new SingleString(checkString(value.ValueAsString), this);
                case Q_ANYDOUBLE:
                    // Casting to Q_ANYDOUBLE keeps the string value and types it as
                    // UNTYPED_ATOMIC.
                    return new SingleString(value.ValueAsString, UNTYPED_ATOMIC);
                case Q_ANYURI:
                    // anyURI accepts only text or anyURI sources, with surrounding whitespace
                    // removed.
                    if (text || sc == Q_ANYURI)
                        return new SingleString(value.ValueAsString.Trim(), ANYURI);
                    break;
                case Q_BOOLEAN:
                    if (text) {
                        // After trimming, only "true", "1", "false" and "0" are valid: " 1 " gives
                        // true, and "yes" gives FORG0001.
                        if (s == "true" || s == "1") return new SingleBoolean(true);
                        if (s == "false" || s == "0") return new SingleBoolean(false);
                        throw invalid(s, this);
                    }
                    // Exact numbers are true when nonzero; float and double are also false for
                    // NaN, so 0.0 and NaN give false and 2.5 gives true.
                    if (sc == Q_INTEGER || sc == Q_DECIMAL)
                        return new SingleBoolean(value.ValueAsDecimal != 0);
                    if (isNumeric(sc)) {
                        double d = value.ValueAsDouble;
                        return new SingleBoolean(d != 0 && !double.IsNaN(d));
                    }
                    break;
                case Q_INTEGER: {
                    long l;
                    // Text is parsed, decimals truncate toward zero (-2.7 gives -2), floats and
                    // doubles go through SingleDouble.toInteger, and booleans give 1 or 0.
                    if (text)
                        l = Conversion.toInteger(s);
                    else if (sc == Q_INTEGER)
                        l = value.ValueAsInteger;
                    else if (sc == Q_DECIMAL)
                        l = decimal.ToInt64(decimal.Truncate(value.ValueAsDecimal));
                    else if (sc == Q_FLOAT || sc == Q_DOUBLE)
                        l = SingleDouble.toInteger(value.ValueAsDouble);
                    else if (sc == Q_BOOLEAN)
                        l = value.ValueAsBoolean ? 1 : 0;
                    else
                        break;
                    // Every target with code Q_INTEGER is treated as an IntegerType whose bounds
                    // limit the result: with an upper bound of 127, casting 200 throws FORG0001.
                    IntegerType it = (IntegerType) this;
                    if (l < it.lowerBound() || l > it.upperBound())
                        throw invalid(l, this);
                    return new SingleInteger(l, this);
                }
                case Q_DECIMAL:
                    if (text) return new SingleDecimal(Conversion.toDecimal(s, false));
                    if (sc == Q_INTEGER || sc == Q_DECIMAL) return new SingleDecimal(value.ValueAsDecimal);
                    // Float and double sources must be finite, or FOCA0002 is raised; a finite
                    // value beyond the decimal range makes the conversion throw OverflowException,
                    // reported as FOCA0003 below.
                    if (isNumeric(sc)) return new SingleDecimal((decimal) checkFinite(value.ValueAsDouble));
                    if (sc == Q_BOOLEAN) return new SingleDecimal(value.ValueAsBoolean ? 1 : 0);
                    break;
                case Q_FLOAT:
                    if (text) return new SingleFloat(Conversion.toFloat(s));
                    // Numeric sources go through ValueAsFloat, so a double may lose precision;
                    // booleans give 1 or 0.
                    if (isNumeric(sc)) return new SingleFloat(value.ValueAsFloat);
                    if (sc == Q_BOOLEAN) return new SingleFloat(value.ValueAsBoolean ? 1 : 0);
                    break;
                case Q_DOUBLE:
                    if (text) return new SingleDouble(Conversion.toDouble(s));
                    if (isNumeric(sc)) return new SingleDouble(value.ValueAsDouble);
                    if (sc == Q_BOOLEAN) return new SingleDouble(value.ValueAsBoolean ? 1 : 0);
                    break;
                case Q_DURATION:
                case Q_YEARMONTHDURATION:
                case Q_DAYTIMEDURATION: {
                    XQDuration du;
                    // Durations come from text or from any of the three duration kinds; other
                    // sources break to the type error.
                    if (text)
                        du = XQDuration.parseDuration(s);
                    else if (sc >= Q_DURATION && sc <= Q_DAYTIMEDURATION)
                        du = value.Duration;
                    else
                        break;
                    // From text the lexical form must hold no day-time part, while from a duration
                    // value that part is dropped: "P1Y2M" gives 14 months, the text "P1M1D" fails,
                    // and a duration of one month and one day gives one month.
                    if (code == Q_YEARMONTHDURATION) {
                        if (text && du.TotalSeconds != 0) throw invalid(s, this);
                        return SingleDuration.newYM(XQDuration.newYearMonth(du.TotalMonths));
                    }
                    // The day-time cast mirrors this, keeping seconds and requiring text with no
                    // year-month part.
                    if (code == Q_DAYTIMEDURATION) {
                        if (text && du.TotalMonths != 0) throw invalid(s, this);
                        return SingleDuration.newDT(XQDuration.newDayTime(du.TotalSeconds));
                    }
                    // A plain duration keeps both the month and second parts.
                    return new SingleDuration(new XQDuration(du.TotalMonths, du.TotalSeconds), DURATION);
                }
                case Q_DATETIME:
                    if (text) return new SingleMoment(XQDateTime.ParseDateTime(s), DATE_TIME);
                    // A date or dateTime source is copied field by field, timezone included, into
                    // a new dateTime.
                    if (sc == Q_DATETIME || sc == Q_DATE) {
                        XQDateTimeBase m = value.ValueAsMoment;
                        return new SingleMoment(new XQDateTime(m.Year, m.Month, m.Day, m.Hour, m.Minute,
                                                               m.Second, m.TimeZone, m.HasTimeZone), DATE_TIME);
                    }
                    break;
                case Q_DATE:
                    if (text) return new SingleMoment(XQDate.parseDate(s), DATE);
                    // A date keeps year, month, day and timezone, dropping any time part.
                    if (sc == Q_DATETIME || sc == Q_DATE) {
                        XQDateTimeBase m = value.ValueAsMoment;
                        return new SingleMoment(new XQDate(m.Year, m.Month, m.Day, m.TimeZone, m.HasTimeZone), DATE);
                    }
                    break;
                case Q_TIME:
                    if (text) return new SingleMoment(XQTime.parseTime(s), TIME);
                    // A time takes hour, minute, second and timezone from a dateTime or time,
                    // dropping the date.
                    if (sc == Q_DATETIME || sc == Q_TIME) {
                        XQDateTimeBase m = value.ValueAsMoment;
                        return new SingleMoment(new XQTime(m.Hour, m.Minute, m.Second, m.TimeZone, m.HasTimeZone), TIME);
                    }
                    break;
                default:
                    // Other targets take a value already of an acceptable type as is; base64Binary
                    // can also be parsed from text.
                    if (acceptsItem(value))
                        return value;
                    if (this == BASE64_BINARY && text)
                        return new SingleBinary(Util.Binary.parseBase64Binary(s), BASE64_BINARY);
                    break;
                }
            } catch (XQDateTimeException e) {
                // Lexical failures all map to FORG0001, including the XmlConvert checks in
                // checkString, which raise XmlException.
                throw new EvaluationException("FORG0001", e.Message, e);
            } catch (FormatException e) {
                throw new EvaluationException("FORG0001", e.Message, e);
            } catch (XmlException e) {
                throw new EvaluationException("FORG0001", e.Message, e);
            } catch (OverflowException e) {
                // Overflow maps to FOCA0003, e.g. converting a double of 1e300 to decimal.
                throw new EvaluationException("FOCA0003", e.Message, e);
            }
            // Reached after every break, e.g. a boolean cast to a date.
            throw new XQTypeException("cannot cast " + src + " to " + this);
        }

        private static double checkFinite(double d)
        {
            // NaN and infinities have no decimal value and give FOCA0002.
            if (double.IsNaN(d) || double.IsInfinity(d))
                throw new EvaluationException("FOCA0002", "cannot convert " + d + " to a finite number");
            return d;
        }

        // whitespace normalization and lexical check of string-derived types
        private string checkString(string s)
        {
            // Plain string is returned untouched. Derived string types first turn tabs, newlines
            // and carriage returns into spaces, so "a\tb" becomes "a b" for normalizedString.
            if (this == STRING)
                return s;
            s = s.Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ');
            if (this == NORMALIZED_STRING)
                return s;
            // The remaining types also trim and collapse runs of spaces, so "  a   b " becomes "a
            // b" before the name-like types get their lexical checks.
            s = Regex.Replace(s.Trim(), "  +", " ");
            // XmlConvert.Verify* throw XmlException on bad input. A language value must be letter
            // groups of up to eight characters joined by hyphens: en-US passes, en_US fails.
            if (this == NMTOKEN)
                XmlConvert.VerifyNMTOKEN(s);
            else if (this == NAME)
                XmlConvert.VerifyName(s);
            else if (isSubTypeOf(NCNAME))
                XmlConvert.VerifyNCName(s);
            else if (this == LANGUAGE && !Regex.IsMatch(s, "^[a-zA-Z]{1,8}(-[a-zA-Z0-9]{1,8})*$"))
                throw invalid(s, this);
            return s;
        }

        // ---- mapping to and from .NET objects ----

        /// <summary>The .NET class of objects mapped from items of this type.</summary>
        internal virtual Type objectClass()
        {
            // Only the listed codes get a specific class; codes not listed, Q_INTEGER among them,
            // fall to the check below.
            switch (code) {
            case Q_DECIMAL: return typeof(decimal);
            case Q_FLOAT: return typeof(float);
            case Q_DOUBLE: return typeof(double);
            case Q_STRING: case Q_ANYDOUBLE: case Q_ANYURI: return typeof(string);
            case Q_BOOLEAN: return typeof(bool);
            case Q_DURATION: case Q_YEARMONTHDURATION: case Q_DAYTIMEDURATION: return typeof(XQDuration);
            case Q_DATETIME: return typeof(XQDateTime);
            case Q_DATE: return typeof(XQDate);
            case Q_TIME: return typeof(XQTime);
            }
            // Node types other than NONE map to Node, since NONE also counts as a subtype of NODE;
            // everything else maps to object.
            return isSubTypeOf(NODE) && this != NONE ? typeof(Node) : typeof(object);
        }

        internal object toObject(XQItem item)
        {
            // An item not already of this type is cast first.
            if (!acceptsItem(item))
                item = cast(item);
            object o = item.IsNode ? item.GetNode() : item.Object;
            Type c = objectClass();
            // Converts with ChangeType, culture-invariant, only when the object is IConvertible
            // and the target class is primitive or decimal; strings, moments, nodes and object
            // targets come back unchanged.
            return o is IConvertible && c != typeof(object) && (c.IsPrimitive || c == typeof(decimal))
                ? Convert.ChangeType(o, c, CultureInfo.InvariantCulture) : o;
        }

        public override XQValue convertFromObject(object obj)
        {
            // Repeatable types take the array path; others convert the object to one item.
            if (isRepeatable())
                return convertFromArray(obj);
            return JavaMapping.toValue(JavaMapping.convertToItem(obj, this));
        }

        public virtual XQValue convertFromArray(object obj)
        {
            return JavaMapping.toSequence(obj, this);
        }

        public override object convertToObject(Expression expr, Focus focus, EvalContext context)
        {
            XQItem item = expr.evalAsOptItem(focus, context);
            // An empty value maps to null.
            if (item == null)
                return null;
            try {
                return toObject(item);
            } catch (XQTypeException e) {
                // A failed cast is reported through the context with the expression as location,
                // and null is returned if reporting does not throw.
                context.error(expr, e);
                return null;
            }
        }

        public virtual object convertToArray(XQValue value)
        {
            List<object> list = new List<object>();
            while (value.Next())
                list.Add(toObject(value.Item));
            // The element type comes from objectClass, so xs:double items give a double[] and
            // types mapped to object give an object[]; SetValue stores each converted value.
            Array result = Array.CreateInstance(objectClass(), list.Count);
            for (int i = 0; i < list.Count; i++)
                result.SetValue(list[i], i);
            return result;
        }
    }
}
