/*
 * Tests the item factory, SequenceType and XSLT filter chains. The factory builds typed atomic
 * items, qualified names, parsed documents and sequences, and rebuilds nodes from pull streams.
 * The SequenceType tests cover string forms, acceptance, and conversion between host objects and
 * values. The filter tests push a document through one or two stylesheets and record what
 * ContentHandler receives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Qizx.Api;
using System.Qizx.Xdm;
using System.Qizx.Xml;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Op;
using Xunit;

namespace SystemQizx.Tests
{
    public class ApiXmlTests
    {
        static readonly ItemFactoryImpl F = new ItemFactoryImpl();
        /// <summary>
        /// Wraps XML text in a UTF-8 memory stream so parsing needs no file.
        /// </summary>
        static XmlSource Src(string xml) { return new XmlSource(new MemoryStream(Encoding.UTF8.GetBytes(xml))); }
        static XQItem I(object o) { return (XQItem) o; }
        /// <summary>
        /// Drains a value sequence into a list of its integer values; the sequence is consumed.
        /// </summary>
        static List<long> Ints(XQValue v) { var l = new List<long>(); while (v.Next()) l.Add(v.Item.ValueAsInteger); return l; }
        static BasicNode Root(string xml) { return ((BasicNode) F.CreateItem(Src(xml))).GetFirstChild(); }

        [Fact]
        public void FactoryMakesItemsNamesAndTypes()
        {
            Assert.True(I(F.CreateItem(true)).ValueAsBoolean);
            Assert.Same(XQType.DOUBLE, I(F.CreateItem(2.5)).ItemType);
            Assert.Same(XQType.FLOAT, I(F.CreateItem(1.5f)).ItemType);
            // An explicit type is kept: 300 fits the short range and stays typed as short, not
            // integer.
            XQItem s = I(F.CreateItem(300L, XQType.SHORT));
            Assert.Equal(300, s.ValueAsInteger);
            Assert.Same(XQType.SHORT, s.ItemType);
            // With a null type the result depends on the host type: a long gives integer, while
            // the boxed int below gives int.
            Assert.Same(XQType.INTEGER, I(F.CreateItem(5L, null)).ItemType);
            // A string value is cast to the requested type: "12" becomes the unsigned byte 12.
            s = I(F.CreateItem("12", XQType.UNSIGNED_BYTE));
            Assert.Equal(12, s.ValueAsInteger);
            Assert.Same(XQType.UNSIGNED_BYTE, s.ItemType);
            Assert.Same(XQType.INT, I(F.CreateItem((object) 5, null)).ItemType);
            QName q = F.GetQName("a", "urn:x", "p");
            Assert.Equal(("a", "urn:x", "p"), (q.Name, q.Namespace, q.Prefix));
            Assert.Equal("urn:x", F.GetQName("a", "urn:x").Namespace);
            Assert.Equal(("a", ""), (F.GetQName("a").Name, F.GetQName("a").Namespace));
            Assert.Same(XQType.INTEGER, F.GetType("xs:integer"));
            // Type names are found with or without the xs prefix; an unknown name gives null
            // rather than throwing.
            Assert.Same(XQType.DATE, F.GetType("date"));
            Assert.Null(F.GetType("xs:nothing"));
        }

        [Fact]
        public void FactoryParsesSourceAndRebuildsFromPullStream()
        {
            Node doc = (Node) F.CreateItem(Src("<p:r xmlns:p='urn:p' p:a='1'><c>x</c><!--k--><?t v?><c>y</c></p:r>"));
            Assert.IsAssignableFrom<XdmDocument>(doc);
            Assert.Equal(XdmNodeType.Document, doc.NodeType);
            // The string value joins only text: the comment and the processing instruction add
            // nothing, giving "xy".
            Assert.Equal("xy", doc.StringValue);
            BasicNode r = ((BasicNode) doc).GetFirstChild();
            // Exporting the root element as a pull stream and feeding it back to the factory
            // builds a separate copy with the same markup.
            Node copy = (Node) F.CreateItem(r.ExportNode());
            Assert.NotSame(r, copy);
            Assert.Equal(r.OuterXml, copy.OuterXml);
            // Serialization puts the attribute before the namespace declaration.
            Assert.Equal("<p:r p:a=\"1\" xmlns:p=\"urn:p\"><c>x</c><!--k--><?t v?><c>y</c></p:r>", copy.OuterXml);
            // A stream exported from the document node rebuilds a document node, not just its
            // element.
            Node d2 = (Node) F.CreateItem(((BasicNode) doc).ExportNode());
            Assert.Equal(XdmNodeType.Document, d2.NodeType);
            Assert.Equal(r.OuterXml, ((BasicNode) d2).GetFirstChild().OuterXml);
        }

        [Fact]
        public void FactoryBuildsAndCopiesSequences()
        {
            // The null member is dropped and "2" is converted, so the integer sequence holds 1, 2,
            // 3.
            var seq = (ResultSequence) F.CreateSequence(new object[] { 1, "2", null, 3L }, XQType.INTEGER.star);
            var copy = (ResultSequence) F.CopySequence(seq);
            // The copy has its own value cursor: reading it first still leaves the original able
            // to yield all three items.
            Assert.NotSame(seq.Values, copy.Values);
            Assert.Equal(new long[] { 1, 2, 3 }, Ints(copy.Values));
            Assert.Equal(new long[] { 1, 2, 3 }, Ints(seq.Values));
            Assert.Equal(new long[] { 7 }, Ints(((ResultSequence) F.CreateSequence(7L, null)).Values));
        }

        [Fact]
        public void FactoryErrors()
        {
            // Range checks follow the type: 256 is one above the unsigned byte maximum, and 0 is
            // not a negative integer.
            Assert.Throws<XQTypeException>(() => F.CreateItem(256L, XQType.UNSIGNED_BYTE));
            Assert.Throws<XQTypeException>(() => F.CreateItem(0L, XQType.NEGATIVE_INTEGER));
            // Asking for a double from a long is an evaluation error, not a type error.
            Assert.Throws<EvaluationException>(() => F.CreateItem(1L, XQType.DOUBLE));
            Assert.Throws<EvaluationException>(() => F.CreateItem(Src("<r><c></r>")));
            // 40000 exceeds the short maximum of 32767 and is reported with error code FORG0001.
            Assert.Equal("FORG0001", Assert.Throws<EvaluationException>(() => F.CreateItem("40000", XQType.SHORT)).getErrorCode());
            // A sequence of any other ItemSequence class is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => F.CopySequence(new ForeignSequence()));
            XMLPullStream cut = Root("<r><c/></r>").ExportNode();
            cut.moveToNext(); cut.moveToNext(); // stream entered r and c: rebuilding meets an unbalanced end
            Assert.Throws<EvaluationException>(() => F.CreateItem(cut));
        }
        class ForeignSequence : ItemSequence { }

        [Fact]
        public void SequenceTypeStringForms()
        {
            var ctx = new BasicStaticContext();
            // Occurrence codes 0 to 3 map in order to ?, no suffix, * and +.
            string[] suffix = { "?", "", "*", "+" };
            for (int occ = 0; occ < 4; occ++) {
                Assert.Equal("xs:integer" + suffix[occ], new SequenceType(XQType.INTEGER, occ).ToString());
                Assert.Equal("element()" + suffix[occ], new SequenceType(XQType.ELEMENT, occ).toString(ctx));
            }
            Assert.Equal("xs:string*", new SequenceType(XQType.STRING).toString(ctx));
            ctx.InScopeNamespaces.addMapping("xsd", System.Qizx.Util.NamespaceContext.XSD);
            // Once the xsd prefix is bound to the schema namespace, toString uses it instead of
            // xs.
            Assert.Equal("xsd:short+", new SequenceType(XQType.SHORT, 3).toString(ctx));
        }

        [Fact]
        public void SequenceTypeAcceptsAndConverts()
        {
            // Occurrence 3 means one or more, so this type rejects the empty type NONE, while the
            // optional integer type accepts it.
            var plus = new SequenceType(XQType.INTEGER, 3);
            // Acceptance follows derivation: short derives from integer, while a string sequence
            // does not match.
            Assert.True(plus.accepts(XQType.SHORT));
            Assert.False(plus.accepts(XQType.STRING.star));
            Assert.True(XQType.INTEGER.opt.accepts(XQType.NONE));
            Assert.False(plus.accepts(XQType.NONE));
            Assert.True(plus.acceptsItem(I(F.CreateItem(1L, XQType.BYTE))));
            Assert.False(plus.acceptsItem(I(F.CreateItem(1.0))));
            Assert.Equal(new long[] { 5 }, Ints(new SequenceType(XQType.INTEGER, 1).convertFromObject(5)));
            Assert.Equal(new long[] { 1, 2 }, Ints(plus.convertFromObject(new[] { 1, 2 })));
            var ctx = new EvalContext();
            var focus = new Focus(Root("<r><c>1</c><c>2</c></r>"));
            // The child step evaluated on the root yields the two c elements, which are atomized
            // and returned as the host longs 1 and 2.
            Assert.Equal(new long[] { 1, 2 }, plus.convertToObject(new ChildStep(), focus, ctx));
            // For an optional type a single item is returned bare, and an empty result gives null.
            Assert.Equal(4L, XQType.INTEGER.opt.convertToObject(new StringLiteral("4"), null, ctx));
            Assert.Null(XQType.INTEGER.opt.convertToObject(new ChildStep(), new Focus(Root("<r/>")), ctx));
        }

        [Fact]
        public void SequenceTypeConversionErrors()
        {
            var ctx = new EvalContext();
            var focus = new Focus(Root("<r><c>1</c><c>2</c></r>"));
            // An exactly-one integer type given the two c children fails with XPTY0004.
            Assert.Equal("XPTY0004", Assert.Throws<EvaluationException>(
                () => new SequenceType(XQType.INTEGER, 1).convertToObject(new ChildStep(), focus, ctx)).getErrorCode());
            Assert.Throws<XQTypeException>(() => XQType.DATE.star.convertToObject(new DoubleLiteral(1.5), null, ctx));
            // Two host values cannot fill an optional, at-most-one type.
            Assert.Throws<XQTypeException>(() => XQType.INTEGER.opt.convertFromObject(new[] { 1, 2 }));
        }

        static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");
        /// <summary>
        /// Builds a filter from a stylesheet in the data folder under the test output directory and
        /// links it to the given upstream reader.
        /// </summary>
        static TransformXmlFilterSupport Filter(string xsl, XmlSAXDocumentManager parent)
        {
            var f = new TransformXmlFilterSupport(new BasicSource(Path.Combine(Data, xsl)));
            f.setParent(parent);
            return f;
        }

        [Fact]
        public void OneFilterTransformsFileOnce()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<r/>");
            var got = new List<string>();
            // The plain parent has no ContentHandler, so its parse of the raw file delivers
            // nothing and only the transformed document is recorded.
            var f = Filter("a.xsl", new XmlSaxXMLFilter());
            f.ContentHandler = d => got.Add(d.DocumentElement.OuterXml);
            f.parse(file);
            File.Delete(file);
            // A single delivery: the input root wrapped in an a element.
            Assert.Equal(new[] { "<a><r /></a>" }, got);
        }

        [Fact]
        public void ChainedFiltersTransformInOrderOnce()
        {
            var got = new List<string>();
            var f1 = Filter("a.xsl", new XmlSaxXMLFilter());
            // f2 sits above f1, so a.xsl runs first and b.xsl wraps its result; f1 is reached only
            // through Parse, so only f2 delivers.
            var f2 = Filter("b.xsl", f1);
            f2.ContentHandler = d => got.Add(d.DocumentElement.OuterXml);
            f2.parse(Src("<r/>"));
            Assert.Equal(new[] { "<b><a><r /></a></b>" }, got);
            // Parse returns a source whose stream is already rewound.
            Assert.Equal(0, f2.Parse(Src("<r/>"), f2).ByteStream.Position);
        }
    }
}
