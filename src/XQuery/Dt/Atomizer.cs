/*
 * Atomizes items: wraps an input sequence and, on each Next, passes non-node items through and
 * converts each node into a single typed atomic item. Conversion is driven by a schema type code.
 * The Node overload reads the type from the node's schema info and its typed accessors, while the
 * XmlNode overload takes an explicit code and parses InnerText. When no type applies, or parsing
 * fails with a caught exception, the result is the node's text annotated as STRING.
 */
using System;

using System.Xml;
using System.Xml.Schema;

using System.Qizx.Api;
using System.Qizx.Api.Util;

namespace System.Qizx.XQuery.Dt
{
	/// <summary>  If applied on a sequence of items, transforms all nodes into type-annotated atomic values.
	/// For instance, transform element&lt;char> node into a string value (with "string" annotation).
	/// Non-node atomic values are forwarded unchanged.
	/// </summary>
	public class Atomizer:GenericValue
	{
		/// <summary>
		/// The sequence being atomized; Next advances it exactly one item per call.
		/// </summary>
		internal XQValue input;
		
		/// <summary> Constructs an atomization operator.
		/// 
		/// </summary>
		/// <param name="value">the item sequence to atomize
		/// </param>
		public Atomizer(XQValue value)
		{
			this.input = value;
		}
		
		/// <summary>
		/// Returns false as soon as the input is exhausted; otherwise item holds the atom for the
		/// input's current item.
		/// </summary>
		public override bool Next()
		{
			if (!input.Next())
				return false;
			// One input item always gives one output item, so the atomized sequence has the same
			// length as its input.
			item = ToSingleAtom(input.Item);
			return true;
		}
		
		/// <summary>
		/// Non-node items are returned as the same object; nodes go through the Node overload, so
		/// their atomization depends on their schema info.
		/// </summary>
		public static XQItem ToSingleAtom(XQItem item)
		{
			if (!item.IsNode)
				return item;
			return ToSingleAtom (item.GetNode ());
		}
		
		/// <summary>
		/// Parses the node's InnerText according to typeCode; codes with no case here, such as
		/// untyped ones, skip the switch and end in the STRING fallback.
		/// </summary>
		public static XQItem ToSingleAtom(XmlNode node, XmlTypeCode typeCode)
		{
			string val = node.InnerText;
			// optimized for common types
			try
			{
			    switch (typeCode)
			    {
			    // Every integer-derived type is parsed as Int64, so a value outside the long range
			    // throws OverflowException and falls back to a string; e.g. an unsignedLong above
			    // 9223372036854775807 becomes a STRING item.
			    case XmlTypeCode.Byte:
			        return new SingleInteger(Int64.Parse(val), XQType.BYTE);
			    case XmlTypeCode.Int:
			        return new SingleInteger(Int64.Parse(val), XQType.INT);
			    // Plain xs:integer passes no annotation, leaving SingleInteger's own default.
			    case XmlTypeCode.Integer:
			        return new SingleInteger(Int64.Parse(val));
			    case XmlTypeCode.Long:
			        return new SingleInteger(Int64.Parse(val), XQType.LONG);
			    case XmlTypeCode.NegativeInteger:
			        return new SingleInteger(Int64.Parse(val), XQType.NEGATIVE_INTEGER);
			    case XmlTypeCode.NonNegativeInteger:
			        return new SingleInteger(Int64.Parse(val), XQType.NON_NEGATIVE_INTEGER);
			    case XmlTypeCode.NonPositiveInteger:
			        return new SingleInteger(Int64.Parse(val), XQType.NON_POSITIVE_INTEGER);
			    case XmlTypeCode.PositiveInteger:
			        return new SingleInteger(Int64.Parse(val), XQType.POSITIVE_INTEGER);
			    case XmlTypeCode.Short:
			        return new SingleInteger(Int64.Parse(val), XQType.SHORT);
			    case XmlTypeCode.UnsignedByte:
			        return new SingleInteger(Int64.Parse(val), XQType.UNSIGNED_BYTE);
			    case XmlTypeCode.UnsignedInt:
			        return new SingleInteger(Int64.Parse(val), XQType.UNSIGNED_INT);
			    case XmlTypeCode.UnsignedLong:
			        return new SingleInteger(Int64.Parse(val), XQType.UNSIGNED_LONG);
			    case XmlTypeCode.UnsignedShort:
			        return new SingleInteger(Int64.Parse(val), XQType.UNSIGNED_SHORT);
			    // Decimal, Double and Single parsing here uses the current culture's number
			    // format.
			    case XmlTypeCode.Decimal:
			        return new SingleDecimal(Decimal.Parse(val));
			    case XmlTypeCode.Double:
			        return new SingleDouble(Double.Parse(val));
			    case XmlTypeCode.Float:
			        return new SingleFloat(System.Single.Parse(val));
			    // Only the exact texts "true" and "1" yield true; anything else, including
			    // "false", "0" or a padded " true", yields false without an error.
			    case XmlTypeCode.Boolean:
			        return new SingleBoolean(val == "true" || val == "1");
			    // Date, time and Gregorian values are trimmed before parsing; durations below are
			    // parsed untrimmed.
			    case XmlTypeCode.Date:
                    return new SingleMoment(XQDate.parseDate(val.Trim()), XQType.DATE);
			    case XmlTypeCode.DateTime:
			        return new SingleMoment(XQDateTime.ParseDateTime(val.Trim()), XQType.DATE_TIME);
			    case XmlTypeCode.Time:
			        return new SingleMoment(XQTime.parseTime(val.Trim()), XQType.TIME);
			    case XmlTypeCode.Duration:
			        // xs:duration gets SingleDuration's default annotation; the two duration
			        // subtypes below pass theirs explicitly.
			        return new SingleDuration(XQDuration.parseDuration(val));
			    case XmlTypeCode.GDay:
                    return new SingleMoment(XQGregorian.parse(val.Trim(), "gDay"), XQType.G_DAY);
			    case XmlTypeCode.GMonth:
                    return new SingleMoment(XQGregorian.parse(val.Trim(), "gMonth"), XQType.G_MONTH);
			    case XmlTypeCode.GMonthDay:
                    return new SingleMoment(XQGregorian.parse(val.Trim(), "gMonthDay"), XQType.G_MONTH_DAY);
			    case XmlTypeCode.GYear:
                    return new SingleMoment(XQGregorian.parse(val.Trim(), "gYear"), XQType.G_YEAR);
			    case XmlTypeCode.GYearMonth:
                    return new SingleMoment(XQGregorian.parse(val.Trim(), "gYearMonth"), XQType.G_YEAR_MONTH);
			    case XmlTypeCode.DayTimeDuration:
                    return new SingleDuration(XQDuration.parseDuration(val), XQType.DAY_TIME_DURATION);
			    case XmlTypeCode.YearMonthDuration:
                    return new SingleDuration(XQDuration.parseDuration(val), XQType.YEAR_MONTH_DURATION);
			    case XmlTypeCode.AnyUri:
			        return new SingleString(val, XQType.ANYURI);
			    case XmlTypeCode.Base64Binary:
			        return new SingleBinary(Util.Binary.parseBase64Binary(val), XQType.BASE64_BINARY);
			    case XmlTypeCode.HexBinary:
			        return new SingleBinary(Util.Binary.parseHexBinary(val), XQType.HEX_BINARY);
			    case XmlTypeCode.Language:
			        return new SingleString(val, XQType.LANGUAGE);
			    // XmlConvert.VerifyNCName, VerifyNMTOKEN and VerifyTOKEN return the text unchanged
			    // when valid and throw XmlException otherwise; Notation values are annotated
			    // TOKEN.
			    case XmlTypeCode.NCName:
			        return new SingleString(XmlConvert.VerifyNCName(val), XQType.NCNAME);
			    case XmlTypeCode.NmToken:
			        return new SingleString(XmlConvert.VerifyNMTOKEN(val), XQType.NMTOKEN);
			    case XmlTypeCode.Notation:
			        return new SingleString(XmlConvert.VerifyTOKEN(val), XQType.TOKEN);
			    // A prefixed value splits into prefix and local name, and the prefix is resolved
			    // against the node's in-scope namespaces; an unresolved prefix gives the empty
			    // namespace.
			    case XmlTypeCode.QName:
			        string prefix, local;
			        Extensions.XmlHelper.Split(val, out prefix, out local);
			        string ns = node.GetNamespaceOfPrefix(prefix);
			        if (ns == null)
			            ns = "";
			        return new SingleQName(Xdm.IQName.GetQName(ns, local));
			        
			    case XmlTypeCode.String:
			        return new SingleString(val);
			    case XmlTypeCode.NormalizedString:
			        return new SingleString(val, XQType.NORMALIZED_STRING);
			    }
			}
			catch (Exception e) when (e is DataModelException || e is OverflowException) {
				// type failure, or an integer beyond the long range: then, untyped value-string
				// i.e. do nothing
			}
	        // Reached by unlisted type codes and by caught parse failures; the raw text is kept
	        // untrimmed.
	        return new SingleString(val, XQType.STRING);
		}
		
		/// <summary>
		/// Converts a node using its own schema info: numeric types go through the node's typed
		/// accessors, other types parse StringValue, and a node without schema info or data type
		/// yields its string value as STRING.
		/// </summary>
		public static XQItem ToSingleAtom(Node node)
		{
            try
            {
                IXdmSchemaInfo schemaInfo = node.SchemaInfo;
                if(schemaInfo != null && schemaInfo.DataType != null)
                {
                    switch (schemaInfo.DataType.TypeCode)
                    {
                        case XmlTypeCode.Byte:
                            // Integer subtypes all share ValueAsInteger and differ only in the
                            // annotation attached.
                            return new SingleInteger(node.ValueAsInteger, XQType.BYTE);
                        case XmlTypeCode.Int:
                            return new SingleInteger(node.ValueAsInteger, XQType.INT);
                        case XmlTypeCode.Integer:
                            return new SingleInteger(node.ValueAsInteger);
                        case XmlTypeCode.Long:
                            return new SingleInteger(node.ValueAsInteger, XQType.LONG);
                        case XmlTypeCode.NegativeInteger:
                            return new SingleInteger(node.ValueAsInteger, XQType.NEGATIVE_INTEGER);
                        case XmlTypeCode.NonNegativeInteger:
                            return new SingleInteger(node.ValueAsInteger, XQType.NON_NEGATIVE_INTEGER);
                        case XmlTypeCode.NonPositiveInteger:
                            return new SingleInteger(node.ValueAsInteger, XQType.NON_POSITIVE_INTEGER);
                        case XmlTypeCode.PositiveInteger:
                            return new SingleInteger(node.ValueAsInteger, XQType.POSITIVE_INTEGER);
                        case XmlTypeCode.Short:
                            return new SingleInteger(node.ValueAsInteger, XQType.SHORT);
                        case XmlTypeCode.UnsignedByte:
                            return new SingleInteger(node.ValueAsInteger, XQType.UNSIGNED_BYTE);
                        case XmlTypeCode.UnsignedInt:
                            return new SingleInteger(node.ValueAsInteger, XQType.UNSIGNED_INT);
                        case XmlTypeCode.UnsignedLong:
                            return new SingleInteger(node.ValueAsInteger, XQType.UNSIGNED_LONG);
                        case XmlTypeCode.UnsignedShort:
                            return new SingleInteger(node.ValueAsInteger, XQType.UNSIGNED_SHORT);
                        case XmlTypeCode.Decimal:
                            return new SingleDecimal(node.ValueAsDecimal);
                        case XmlTypeCode.Double:
                            return new SingleDouble(node.ValueAsDouble);
                        case XmlTypeCode.Float:
                            return new SingleFloat(node.ValueAsFloat);
                        case XmlTypeCode.Boolean:
                            // Unlike the XmlNode overload, the boolean text is trimmed first, so "
                            // true " gives true.
                            return new SingleBoolean(node.StringValue.Trim() == "true" || node.StringValue.Trim() == "1");
                        case XmlTypeCode.Date:
                            return new SingleMoment(XQDate.parseDate(node.StringValue.Trim()), XQType.DATE);
                        case XmlTypeCode.DateTime:
                            return new SingleMoment(XQDateTime.ParseDateTime(node.StringValue.Trim()), XQType.DATE_TIME);
                        case XmlTypeCode.Time:
                            return new SingleMoment(XQTime.parseTime(node.StringValue.Trim()), XQType.TIME);
                        case XmlTypeCode.Duration:
                            return new SingleDuration(XQDuration.parseDuration(node.StringValue));
                        case XmlTypeCode.GDay:
                            return new SingleMoment(XQGregorian.parse(node.StringValue.Trim(), "gDay"), XQType.G_DAY);
                        case XmlTypeCode.GMonth:
                            return new SingleMoment(XQGregorian.parse(node.StringValue.Trim(), "gMonth"), XQType.G_MONTH);
                        case XmlTypeCode.GMonthDay:
                            return new SingleMoment(XQGregorian.parse(node.StringValue.Trim(), "gMonthDay"), XQType.G_MONTH_DAY);
                        case XmlTypeCode.GYear:
                            return new SingleMoment(XQGregorian.parse(node.StringValue.Trim(), "gYear"), XQType.G_YEAR);
                        case XmlTypeCode.GYearMonth:
                            return new SingleMoment(XQGregorian.parse(node.StringValue.Trim(), "gYearMonth"), XQType.G_YEAR_MONTH);
                        case XmlTypeCode.DayTimeDuration:
                            return new SingleDuration(XQDuration.parseDuration(node.StringValue), XQType.DAY_TIME_DURATION);
                        case XmlTypeCode.YearMonthDuration:
                            return new SingleDuration(XQDuration.parseDuration(node.StringValue), XQType.YEAR_MONTH_DURATION);
                        case XmlTypeCode.AnyUri:
                            return new SingleString(node.ValueAsString, XQType.ANYURI);
                        case XmlTypeCode.Base64Binary:
                            return new SingleBinary(Util.Binary.parseBase64Binary(node.ValueAsString), XQType.BASE64_BINARY);
                        case XmlTypeCode.HexBinary:
                            return new SingleBinary(Util.Binary.parseHexBinary(node.ValueAsString), XQType.HEX_BINARY);
                        case XmlTypeCode.Language:
                            return new SingleString(node.ValueAsString, XQType.LANGUAGE);
                        case XmlTypeCode.NCName:
                            return new SingleString(XmlConvert.VerifyNCName(node.ValueAsString), XQType.NCNAME);
                        case XmlTypeCode.NmToken:
                            return new SingleString(XmlConvert.VerifyNMTOKEN(node.ValueAsString), XQType.NMTOKEN);
                        case XmlTypeCode.Notation:
                            return new SingleString(XmlConvert.VerifyTOKEN(node.ValueAsString), XQType.TOKEN);
                        case XmlTypeCode.QName:
                            // The node supplies the resolved QName directly, so no prefix lookup
                            // is needed here.
                            return new SingleQName(node.ValueAsQName);
                        case XmlTypeCode.String:
                            return new SingleString(node.ValueAsString);
                        case XmlTypeCode.NormalizedString:
                            return new SingleString(node.ValueAsString, XQType.NORMALIZED_STRING);
                    }
                    // Type codes not handled above are parsed by the schema datatype with a fresh
                    // NameTable; only a DateTime result is converted, and anything else falls
                    // through to the string result.
                    NameTable nameTbl = new NameTable();
                    Object value = schemaInfo.DataType.ParseValue(node.StringValue, nameTbl, null);
                    if (value != null)
                    {
                        if (value is DateTime)
                        {
                            // The lexical form decides the kind: text containing 'T' is parsed as
                            // dateTime, other text as date.
                            if (node.StringValue.Contains("T"))
                            {
                                return new SingleMoment(XQDateTime.ParseDateTime(node.StringValue.Trim()), XQType.DATE_TIME);
                            }
                            return new SingleMoment(XQDate.parseDate(node.StringValue.Trim()), XQType.DATE);
                        }
                    }
                }
            }
            catch (DataModelException)
            {
                // type failure: then, untyped value-string
                // i.e. do nothing
            }
            // Only DataModelException is caught above; the fallback keeps the untrimmed string
            // value.
            return new SingleString(node.StringValue, XQType.STRING);
		}

        /// <summary>
        /// Returns the simple datatype only when the schema info reports Valid and its schema type
        /// carries one; NotKnown or Invalid validity, or a schema type with no datatype, gives
        /// null.
        /// </summary>
        public static XmlSchemaDatatype GetDataType(IXmlSchemaInfo schemaInfo)
        {
            if (schemaInfo.Validity != XmlSchemaValidity.Valid)
                return null;
            XmlSchemaType type = schemaInfo.SchemaType;
            if (type != null)
            {
                if (type.Datatype != null)
                    return type.Datatype;
            }
            return null;	
        }

        /// <summary>
        /// Builds a new Atomizer over input.BornAgain(), applying the same conversion to the
        /// replayed input.
        /// </summary>
        public override XQValue BornAgain()
        {
            return new Atomizer( input.BornAgain());
        }

	}
}
