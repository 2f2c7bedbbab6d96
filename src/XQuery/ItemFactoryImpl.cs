/*
 * Builds API items and sequences from .NET values, XML sources and pull streams, and resolves
 * QNames and schema types by name. Scalar values are wrapped in the matching Single* item, while
 * objects and sequences go through JavaMapping. XML sources are parsed into a FONI document whose
 * document node is returned. The parser is created on first use and then kept on the instance for
 * later parses.
 */
using System.Qizx.Api;
using System.Qizx.Xdm;
using System.Qizx.Xml;
using System.Qizx.Util;
using System.Qizx.Util.Basic;
using System.Qizx.XQuery.Dt;
using System.Qizx.Api.Util;

namespace System.Qizx.XQuery
{
    /**
     * Implementation of ItemFactory.
     */
    public class ItemFactoryImpl : ItemFactory
    {
        // used for node construction
        private DocumentParser parser;

        public virtual ItemSequence CopySequence(ItemSequence sequence) {
            // Only ResultSequence instances are accepted. The copy is filled from a BornAgain
            // instance rather than from seq.Values itself.
            Check.implementation(sequence, typeof(ResultSequence), typeof(ItemSequence));
            ResultSequence seq = (ResultSequence) sequence;
            XQValue copy = ArraySequence.copy(seq.Values.BornAgain());
            return new ResultSequence(copy);
        }
        public virtual Item CreateItem(bool value) {
            return new SingleBoolean(value);
        }
        public virtual Item CreateItem(double value) {
            return new SingleDouble(value);
        }
        public virtual Item CreateItem(float value) {
            return new SingleFloat(value);
        }
        public virtual Item CreateItem(long value, ItemType type) {
            // A null type means xs:integer, and a type outside the integer family raises
            // EvaluationException. A value outside the type's bounds raises XQTypeException: a
            // type whose upper bound is 255 rejects 300.
            if (type != null && !(type is IntegerType))
                throw new EvaluationException("invalid type: should derive from xs:integer");
            IntegerType iType = (IntegerType) (type != null ? type : XQType.INTEGER);
            if (value < iType.lowerBound() || value > iType.upperBound())
                throw new XQTypeException("invalid value " + value + " for type " + iType);
            return new SingleInteger(value, iType);
        }
        public virtual Item CreateItem(object value, ItemType type) {
            // A null type is passed on to convertToItem as null.
            if (type != null)
                Check.implementation(type, typeof(XQItemType), typeof(ItemType));
            return JavaMapping.convertToItem(value, (XQItemType) type);
        }
        public virtual Item CreateItem(XmlSource source) {
            // The parser is created lazily and reused by every later call on this factory.
            if (parser == null)
                parser = new DocumentParser();
            try {
                FONIDocument doc = (FONIDocument) parser.parseDocument(source);
                FONIDataModel dm = new FONIDataModel(doc);
                return dm.DocumentNode;
            } catch (Exception e) {
                throw new EvaluationException(e.Message, e);
            }
        }
        public virtual Item CreateItem(XMLPullStream source) {
            try {
                return PullStreamConverter.buildNode(source);
            } catch (DataModelException dme) {
                throw BasicNode.WrapDMException(dme);
            }
        }
        public virtual ItemSequence CreateSequence(object value, ISequenceType type)
        {
            return new ResultSequence(JavaMapping.convertToSequence(value,
                                                                           (SequenceType) type));
        }
        public virtual QName GetQName(string localName) {
            return IQName.GetQName(localName);
        }
        public virtual QName GetQName(string localName, string namespaceURI) {
            // IQName.GetQName takes the namespace first, the reverse of this method's parameter
            // order.
            return IQName.GetQName(namespaceURI, localName);
        }
        public virtual QName GetQName(string localName, string namespaceURI, string prefix) {
            return XQName.Get(namespaceURI, localName, prefix);
        }
        public virtual ItemType GetType(string name)
        {
            // Only a literal "xs:" prefix is stripped, and the name is always looked up in the XSD
            // namespace, so "xs:double" and "double" find the same type.
            if (name.StartsWith("xs:"))
                name = name.Substring(3);

            return XQType.findItemType(
                    IQName.GetQName(NamespaceContext.XSD, name));
        }
    }
}
