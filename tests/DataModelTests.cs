/*
 * Tests the Xdm node model loaded through an XmlReader: tree editing, attributes and namespaces,
 * serialization, typed and base-URI values, schema typing and atomization, comparison, axis
 * navigation and the xml:id registry. Documents come from Doc, or from OrderDoc, which also
 * compiles order.xsd into the document's schema set so that loaded nodes get schema types. Results
 * are checked as space-joined node labels built by L and S.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Qizx.Api;
using System.Qizx.Xdm;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Dt;
using Xunit;

namespace SystemQizx.Tests
{
    public class DataModelTests
    {
        /// <summary>
        /// The order fixture supplies prices and quantities for schema typing, a line whose qty is
        /// empty, a due date, a prefixed QName and a boolean flag.
        /// </summary>
        const string Order = "<order n='7' xmlns:p='urn:p'><line price='2.50'><qty>10</qty><note>hi</note></line>"
            + "<line price='1'><qty>9</qty></line><line><qty/></line><due>2024-01-02</due><code>p:x</code><flag>false</flag></order>";

        static XdmDocument Doc(string xml, string uri = null)
        {
            XdmDocument d = new XdmDocument();
            // The third argument sets the loaded document's base URI; with null settings the
            // reader uses its defaults.
            using (XmlReader r = XmlReader.Create(new StringReader(xml), null, uri))
                d.Load(r);
            return d;
        }

        static XdmDocument OrderDoc(string xml = Order)
        {
            XdmDocument d = Doc(xml);
            // Registering and compiling the schema gives the document's elements the SchemaInfo
            // that the typing tests read.
            d.Schemas.Add(null, Path.Combine(AppContext.BaseDirectory, "data", "order.xsd"));
            d.Schemas.Compile();
            return d;
        }

        /// <summary>
        /// Returns the element with this local name after skipping skip earlier matches in document
        /// order: skip 0 gives the first match, skip 2 the third.
        /// </summary>
        static XdmElement F(XdmNode n, string name, int skip = 0)
        {
            XQValue s = n.GetDescendants(new BaseNodeFilter(XdmNodeType.Element, null, name));
            for (int i = 0; i <= skip; i++) s.Next();
            return (XdmElement) s.Item;
        }

        /// <summary>
        /// Labels a node for compact assertions: elements and attributes by local name, processing
        /// instructions by ? and target, the document as #doc, and text and comments by their
        /// string value.
        /// </summary>
        static string L(Node n)
        {
            switch (n.NodeType)
            {
                case XdmNodeType.Element: case XdmNodeType.Attribute: return n.LocalName;
                case XdmNodeType.ProcessingInstruction: return "?" + n.NodeName.Name;
                case XdmNodeType.Document: return "#doc";
                default: return n.StringValue;
            }
        }

        static string S(XQValue v)
        {
            List<string> l = new List<string>();
            while (v.Next()) l.Add(L(v.GetNode()));
            return string.Join(" ", l);
        }

        static string Kids(XdmNode n) { return S(n.GetChildren()); }
        /// <summary>
        /// Creates an unattached element in no namespace, owned by d.
        /// </summary>
        static XdmElement E(XdmDocument d, string name) { return d.CreateElement("", name, ""); }

        [Fact]
        public void TreeEditing()
        {
            XdmDocument d = Doc("<r><a/>t<?p x?></r>");
            XdmElement r = (XdmElement) d.FirstChild, a = F(d, "a");
            XdmNode t = a.NextSibling, pi = t.NextSibling as XdmNode;
            // Starting from a, t, ?p, the nodes land as follows: z is appended, s prepended, i1
            // goes before a, i2 before the text, i3 before the PI, and i0 before the new first
            // child s.
            r.AppendChild(E(d, "z"));
            r.PrependChild(d.CreateTextNode("s"));
            r.InsertBefore(E(d, "i1"), a);
            r.InsertBefore(E(d, "i2"), t);
            r.InsertBefore(E(d, "i3"), pi);
            r.InsertBefore(E(d, "i0"), (XdmNode) r.FirstChild);
            Assert.Equal("i0 s i1 a i2 t i3 ?p z", Kids(r));
            // InsertAfter is called through the XdmNode type; inserting w after the last child z
            // appends it.
            XdmNode asNode = r;
            asNode.InsertAfter(E(d, "y"), a);
            asNode.InsertAfter(E(d, "w"), r.LastChild);
            r.RemoveChild(t);
            // Removing the text and the first child i0 leaves the order checked below, and a
            // removed node loses its parent.
            r.RemoveChild((XdmNode) r.FirstChild);
            Assert.Equal("s i1 a y i2 i3 ?p z w", Kids(r));
            Assert.Null(t.ParentNode);
            XdmDocument other = Doc("<q k='1'>u</q>");
            // ImportNode copies the element from the other document so it can be appended, and the
            // copy reports d as its owner; a whole document cannot be imported.
            r.AppendChild(d.ImportNode(other.FirstChild));
            Assert.Equal("<q k=\"1\">u</q>", r.LastChild.OuterXml);
            Assert.Same(d, r.LastChild.OwnerDocument);
            Assert.Throws<InvalidOperationException>(() => d.ImportNode(other));
            // cycles are refused: the tree is unchanged
            a.AppendChild(r);
            r.AppendChild(r);
            Assert.Same(d, r.ParentNode);
            Assert.Equal(0, Kids(a).Length);
        }

        [Fact]
        public void ReplaceChildFirstMiddleLastAndOnly()
        {
            XdmDocument d = Doc("<r>t<b/><?p x?></r>");
            XdmElement r = (XdmElement) d.FirstChild;
            XdmNode t = r.FirstChild, b = t.NextSibling as XdmNode, pi = r.LastChild;
            // Replaces the first (text), middle (element) and last (PI) children in turn.
            r.ReplaceChild(E(d, "x"), t);
            r.ReplaceChild(E(d, "y"), b);
            r.ReplaceChild(d.CreateTextNode("z"), pi);
            Assert.Equal("x y z", Kids(r));
            Assert.Null(b.ParentNode);
            XdmElement o = F(d, "y");
            XdmElement only = E(d, "only"), n = E(d, "n");
            // A lone child is replaced too, the case where the old node is both first and last.
            o.AppendChild(only);
            o.ReplaceChild(n, only);
            Assert.Equal("n", Kids(o));
            Assert.Null(only.ParentNode);
            // Sibling links are rebuilt: x, now first, has no previous sibling, and y's previous
            // sibling is x.
            Assert.Null(F(d, "x").PreviousSibling);
            Assert.Same(F(d, "x"), F(d, "y").PreviousSibling);
        }

        [Fact]
        public void AttributesAndNamespaces()
        {
            // e starts with attribute a and xsi:nil; the xmlns:xsi declaration is not counted as
            // an attribute.
            XdmDocument d = Doc("<r xmlns:p='urn:p'><e a='1' xsi:nil='true' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>t</e></r>");
            XdmElement e = F(d, "e");
            e.SetAttribute("b", "", "2");
            e.SetAttribute("a", "", "3");
            e.SetAttribute(IQName.GetQName("urn:p", "k"), "v");
            // Four attributes: a (overwritten to 3, not duplicated), xsi:nil, b and the namespaced
            // k.
            Assert.Equal(4, e.AttributeCount);
            Assert.Equal(4, e.Attributes.Length);
            Assert.Equal("3", e.GetAttribute("a"));
            Assert.Equal("v", e.GetAttribute("k", "urn:p"));
            Assert.True(e.IsNil);
            // Setting IsNil to false removes the xsi:nil attribute rather than storing false, so
            // after b goes only a and k remain.
            e.IsNil = false;
            Assert.False(e.IsNil);
            Assert.Null(e.GetAttribute(XdmElement.nil));
            Assert.NotNull(e.RemoveAttributeNode("b", ""));
            Assert.Null(e.GetAttribute("b"));
            Assert.Equal(2, e.AttributeCount);
            // A prefix can be declared only once: redeclaring q with another URI returns false,
            // and namespace nodes do not change AttributeCount.
            Assert.True(e.AddNamespace(new XdmNSAttribute(d, "q", "urn:q")));
            Assert.False(e.AddNamespace(new XdmNSAttribute(d, "q", "urn:other")));
            Assert.Equal(2, e.AttributeCount);
            // p is declared on the ancestor r, and a text node resolves prefixes through its
            // parent element.
            Assert.Equal("p", e.GetPrefixOfNamespace("urn:p"));
            Assert.Equal("urn:q", e.GetNamespaceOfPrefix("q"));
            Assert.Equal("urn:p", e.FirstChild.GetNamespaceOfPrefix("p"));
            Assert.Null(e.GetNamespaceOfPrefix("zz"));
            // k is written with the in-scope prefix p.
            Assert.Contains("p:k=\"v\"", e.OuterXml);
        }

        [Fact]
        public void Serialization()
        {
            XdmDocument d = Doc("<r xmlns:p='urn:p'><p:e a='x&amp;y'>t&lt;<!--c--><?pi data?></p:e><f/></r>");
            XdmElement r = (XdmElement) d.FirstChild, e = (XdmElement) r.FirstChild;
            // Markup is re-escaped (& and <), empty elements use the spaced self-closing form, and
            // the document's OuterXml has no XML declaration.
            Assert.Equal("<r xmlns:p=\"urn:p\"><p:e a=\"x&amp;y\">t&lt;<!--c--><?pi data?></p:e><f /></r>", r.OuterXml);
            Assert.Equal(r.OuterXml, d.OuterXml);
            Assert.Equal("t&lt;<!--c--><?pi data?>", e.InnerXml);
            // Each node kind serializes on its own: an attribute as name="value", text escaped,
            // comments and PIs as their markup.
            Assert.Equal("a=\"x&amp;y\"", ((XdmNode) e.Attributes[0]).OuterXml);
            Assert.Equal("<?pi data?>", e.LastChild.OuterXml);
            Assert.Equal("t&lt;", e.FirstChild.OuterXml);
            Assert.Equal("<!--c-->", ((XdmNode) e.LastChild.PreviousSibling).OuterXml);
            StringWriter sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("w");
                // In a foreign writer the namespace node emits an xmlns:n declaration on the open
                // w element, and e declares p itself because its ancestor r is not written.
                new XdmNSAttribute(d, "n", "urn:n").WriteTo(w);
                e.WriteTo(w);
                w.WriteEndElement();
            }
            Assert.Equal("<w xmlns:n=\"urn:n\"><p:e a=\"x&amp;y\" xmlns:p=\"urn:p\">t&lt;<!--c--><?pi data?></p:e></w>", sw.ToString());
        }

        [Fact]
        public void NodeValues()
        {
            // The document URI is passed to Doc, and r's xml:base sets the base for its subtree.
            XdmDocument d = Doc("<r xml:base='http://x.org/d/'><n>4<!--9--><i>2</i><?p 7?></n><m>2.5</m><b>true</b>"
                + "<dt> 2024-01-02 </dt><s xml:base='sub/'/></r>", "http://x.org/doc.xml");
            XdmElement n = F(d, "n");
            // The string value joins descendant text only (4 and 2), skipping the comment 9 and
            // the PI 7, so it reads 42 and converts to the integer 42.
            Assert.Equal("42", n.StringValue);
            Assert.Equal(42, n.ValueAsInteger);
            Assert.Equal(2.5, F(d, "m").ValueAsDouble);
            Assert.Equal(2.5m, F(d, "m").ValueAsDecimal);
            Assert.True(F(d, "b").ValueAsBoolean);
            // The date parses despite the surrounding spaces, giving day 2.
            Assert.Equal(2, F(d, "dt").ValueAsDate.Day);
            // "true" is not an integer lexical form.
            Assert.Throws<EvaluationException>(() => F(d, "b").ValueAsInteger);
            // A relative base resolves against the nearest ancestor's: sub/ joined to r's base
            // gives the s element its own base, while n simply inherits r's.
            Assert.Equal("http://x.org/d/sub/", F(d, "s").BaseURI);
            Assert.Equal("http://x.org/d/", n.BaseURI);
            Assert.Equal("http://x.org/doc.xml", n.DocumentURI);
            // A text node reports no base URI.
            Assert.Null(n.FirstChild.BaseURI);
            XdmElement lone = Doc("<r/>").CreateElement("", "lone", "");
            lone.SetAttribute("base", System.Qizx.Util.NamespaceContext.XML, "sub/");
            // An unattached element cannot resolve its relative xml:base and returns it as
            // written.
            Assert.Equal("sub/", lone.BaseURI);
            Assert.Contains("element", n.ToString());
            Assert.Contains("n", n.ToString());
        }

        [Fact]
        public void SchemaTyping()
        {
            XdmDocument d = OrderDoc();
            XdmElement order = (XdmElement) d.FirstChild, qty = F(d, "qty");
            // Loaded elements carry schema info from the compiled schema: qty is declared with int
            // type, and atomizing it gives an INT item holding 10.
            Assert.Equal("qty", qty.SchemaInfo.SchemaElement.Name);
            Assert.Equal(XmlTypeCode.Int, qty.SchemaInfo.DataType.TypeCode);
            XQItem a = Atomizer.ToSingleAtom((Node) qty);
            Assert.Same(XQType.INT, a.ItemType);
            Assert.Equal(10, a.ValueAsInteger);
            // The third qty is empty in the text, yet it reads as 1, a value supplied through the
            // schema, and it atomizes to 1.
            XdmElement empty = F(d, "qty", 2);
            Assert.Equal("1", empty.StringValue);
            Assert.Equal(1, Atomizer.ToSingleAtom((Node) empty).ValueAsInteger);
            XQItem due = Atomizer.ToSingleAtom((Node) F(d, "due"));
            Assert.Same(XQType.DATE, due.ItemType);
            Assert.Equal(2024, due.ValueAsDate.Year);
            // Atomizing a QName-typed element resolves p through the declarations in scope on
            // order.
            QName code = Atomizer.ToSingleAtom((Node) F(d, "code")).ValueAsQName;
            Assert.Equal("urn:p", code.Namespace);
            Assert.Equal("x", code.Name);
            XQItem flag = Atomizer.ToSingleAtom((Node) F(d, "flag"));
            Assert.Same(XQType.BOOLEAN, flag.ItemType);
            Assert.False(flag.ValueAsBoolean);
            // Separate one-element documents check that hexBinary and gDay atoms keep their
            // lexical form.
            XQItem hex = Atomizer.ToSingleAtom((Node) OrderDoc("<hex>0FA1</hex>").FirstChild);
            Assert.Same(XQType.HEX_BINARY, hex.ItemType);
            Assert.Equal("0FA1", hex.ValueAsString);
            XQItem day = Atomizer.ToSingleAtom((Node) OrderDoc("<day>---15</day>").FirstChild);
            Assert.Same(XQType.G_DAY, day.ItemType);
            Assert.Equal("---15", day.ValueAsString);
            // The Atomizer over SSequence(qty) yields the int item, then the string "hi", then
            // stops.
            Atomizer seq = new Atomizer(new SSequence(qty));
            Assert.True(seq.Next());
            Assert.Same(XQType.INT, seq.ItemType);
            Assert.True(seq.Next());
            Assert.Equal("hi", seq.ValueAsString);
            Assert.False(seq.Next());
            Assert.Equal("order", order.SchemaInfo.SchemaElement.Name);
            // order holds only child elements, so it has no typed value, and reading it as a
            // string throws FOTY0012.
            EvaluationException ex = Assert.Throws<EvaluationException>(() => order.ValueAsString);
            Assert.Equal("FOTY0012", ex.getErrorCode());
        }

        [Fact]
        public void SchemaLookupsForXmlAndXdmNodes()
        {
            XdmDocument d = OrderDoc();
            // The schema set's lookups accept System.Xml nodes from a separately loaded
            // XmlDocument as well as Xdm nodes.
            XmlSchemaSet ss = d.Schemas;
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(Order);
            Assert.Equal(XmlTypeCode.String, ss.GetDataType(ss.GetSchemaElement(xd.SelectSingleNode("//note"))).TypeCode);
            Assert.Equal(XmlTypeCode.Int, ss.GetDataType(ss.GetSchemaElement(xd.SelectSingleNode("//qty"))).TypeCode);
            Assert.Equal(XmlTypeCode.Decimal, ss.GetAttributeDataType((XmlAttribute) xd.SelectSingleNode("//line/@price")).Value.TypeCode);
            Assert.Equal(XmlTypeCode.Integer, ss.GetAttributeDataType(xd.DocumentElement.Attributes["n"]).Value.TypeCode);
            // The namespace declaration xmlns:p has no datatype.
            Assert.Null(ss.GetAttributeDataType(xd.DocumentElement.Attributes["xmlns:p"]).Value);
            Assert.Equal(XmlTypeCode.String, ss.GetDataType(ss.GetSchemaElement(F(d, "note"))).TypeCode);
            Assert.Equal("line", ss.GetSchemaElement(F(d, "line", 1)).Name);
            Assert.Equal(XmlTypeCode.Int, ss.GetDataType(ss.GetSchemaElement(F(d, "qty"))).TypeCode);
            // An element with no declaration gets null.
            Assert.Null(ss.GetSchemaElement(d.CreateElement("", "none", "")));
            // For an Xdm attribute the lookup returns the declaration paired with its type; the
            // declaration alone also gives the type.
            KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> price = ss.GetAttributeDataType((BasicNode) F(d, "line").Attributes[0]);
            Assert.Equal("price", price.Key.Name);
            Assert.Equal(XmlTypeCode.Decimal, price.Value.TypeCode);
            Assert.Equal(XmlTypeCode.Decimal, ss.GetAttributeDataType(price.Key).TypeCode);
            // The attribute k of g is typed int by the schema.
            Assert.Equal(XmlTypeCode.Int, ss.GetAttributeDataType((BasicNode) OrderDoc("<g k='1'/>").FirstChild.Attributes[0]).Value.TypeCode);
            // For plain XmlNodes the caller passes the type code, and the atom gets the matching
            // XQType.
            XQItem x = Atomizer.ToSingleAtom(xd.SelectSingleNode("//qty"), XmlTypeCode.Int);
            Assert.Same(XQType.INT, x.ItemType);
            Assert.Equal(10, x.ValueAsInteger);
            Assert.Same(XQType.DATE, Atomizer.ToSingleAtom(xd.SelectSingleNode("//due"), XmlTypeCode.Date).ItemType);
            Assert.Equal("urn:p", Atomizer.ToSingleAtom(xd.SelectSingleNode("//code"), XmlTypeCode.QName).ValueAsQName.Namespace);
            Assert.Equal(2.5m, Atomizer.ToSingleAtom(xd.SelectSingleNode("//line/@price"), XmlTypeCode.Decimal).ValueAsDecimal);
            xd.LoadXml("<r><h>0FA1</h><m>--02-29Z</m></r>");
            Assert.Same(XQType.HEX_BINARY, Atomizer.ToSingleAtom(xd.SelectSingleNode("//h"), XmlTypeCode.HexBinary).ItemType);
            // --02-29Z is kept verbatim as a gMonthDay.
            XQItem md = Atomizer.ToSingleAtom(xd.SelectSingleNode("//m"), XmlTypeCode.GMonthDay);
            Assert.Same(XQType.G_MONTH_DAY, md.ItemType);
            Assert.Equal("--02-29Z", md.ValueAsString);
        }

        [Fact]
        public void CompareNodes()
        {
            // a1 and a2 differ only in attribute order, a1's comment and a2's PI; a3 differs in
            // the value of y, and c differs in name.
            XdmDocument d = Doc("<r><a x='1' y='2'>t<!--c--><b/></a><a y='2' x='1'>t<b/><?p q?></a><a x='1' y='3'>t<b/></a><c>t<!--c--></c></r>");
            XdmElement a1 = F(d, "a"), a2 = F(d, "a", 1), a3 = F(d, "a", 2), c = F(d, "c");
            // Deep equality ignores attribute order, comments and processing instructions, so a1
            // equals a2, while a different y value or element name makes nodes unequal.
            Assert.True(a1.DeepEquals(a2, (CompareInfo) null));
            Assert.False(a1.DeepEquals(a3, (CompareInfo) null));
            Assert.True(c.DeepEquals(c, (CompareInfo) null));
            Assert.False(a1.DeepEquals(c, (CompareInfo) null));
            Assert.True(a1.DocumentOrderCompareTo(a2) < 0);
            Assert.True(a2.DocumentOrderCompareTo(a1) > 0);
            // Document order places an element before its attributes, the attributes in their own
            // order, and all of them before the element's children.
            Node x = a1.Attributes[0];
            Assert.True(a1.DocumentOrderCompareTo(x) < 0);
            Assert.True(x.DocumentOrderCompareTo(a1) > 0);
            Assert.True(x.DocumentOrderCompareTo(a1.Attributes[1]) < 0);
            Assert.True(F(a1, "b").DocumentOrderCompareTo(x) > 0);
            Assert.True(x.DocumentOrderCompareTo(F(a1, "b")) < 0);
            // Contains holds for descendants and for an element's own attributes, but not for a
            // sibling.
            Assert.True(d.Contains(F(a2, "b")));
            Assert.True(a1.Contains(x));
            Assert.False(a1.Contains(a2));
            XdmDocument o = OrderDoc();
            XdmElement q10 = F(o, "qty"), q9 = F(o, "qty", 1);
            // CompareTo uses typed values: the schema-typed quantities compare as the ints 10 and
            // 9, while the untyped a and c compare their string values t and t, which are equal.
            Assert.True(q10.CompareTo(q9, null, 0) > 0);
            Assert.True(F(d, "a").CompareTo(c, null, 0) == 0);
            // Dates compare chronologically: the earlier due date gives -1.
            XdmElement due = F(OrderDoc(Order.Replace("2024-01-02", "2023-12-31")), "due");
            Assert.Equal(-1, due.CompareTo(F(OrderDoc(Order.Replace("2024-01-02", "2024-03-01")), "due"), null, 0));
        }

        [Fact]
        public void Navigation()
        {
            // r's children are a, b, the text y and c; a holds the attributes k and l, then a1 and
            // the text x.
            XdmDocument d = Doc("<r><a k='v' l='w'><a1/>x</a><b/>y<c><c1/></c></r>");
            XdmElement r = (XdmElement) d.FirstChild, a = F(d, "a"), b = F(d, "b"), c1 = F(d, "c1");
            NodeFilter el = new BaseNodeFilter(XdmNodeType.Element, null, null);
            Assert.Equal("a b c", S(r.GetChildren(el)));
            Assert.Equal("a b y c", S(r.GetChildren(null)));
            Assert.Equal("a a1 b c c1", S(r.GetDescendants(el)));
            Assert.Equal("r a a1 b c c1", S(r.GetDescendantsOrSelf(el)));
            // Ancestors run nearest first and include the document node.
            Assert.Equal("c r #doc", S(c1.GetAncestors(null)));
            Assert.Equal("c1 c r", S(c1.GetAncestorsOrSelf(el)));
            Assert.Equal("c", S(c1.GetParent(null)));
            Assert.Equal("k l", S(a.GetAttributes(null)));
            Assert.Equal("l", S(a.GetAttributes(new BaseNodeFilter(null, null, "l"))));
            // Following from a1 excludes its ancestors a and r and includes text; from attribute k
            // it also covers a's children, but never attributes such as l.
            Assert.Equal("x b y c c1", S(F(d, "a1").GetFollowing(null)));
            Assert.Equal("a1 x b y c c1", S(((XdmNode) a.Attributes[0]).GetFollowing(null)));
            Assert.Equal("y c", S(b.GetFollowingSiblings(null)));
            // Preceding axes run in reverse document order, nearest first, and preceding from c1
            // skips its ancestors c and r.
            Assert.Equal("b a", S(F(d, "c").GetPrecedingSiblings(el)));
            Assert.Equal("y b x a1 a", S(c1.GetPreceding(null)));
            List<string> walk = new List<string>();
            // NodeNext walks the tree in document order without visiting attributes.
            for (BasicNode n = d; n != null; n = n.NodeNext()) walk.Add(L(n));
            Assert.Equal("#doc r a a1 x b y c c1", string.Join(" ", walk));
            // NodeAfter skips the node's own descendants: after a comes b, and the last node c1
            // has nothing after it.
            Assert.Same(b, a.NodeAfter());
            Assert.Null(c1.NodeAfter());
            List<string> kids = new List<string>();
            foreach (XdmNode k in a) kids.Add(L(k));
            Assert.Equal("a1 x", string.Join(" ", kids));
            XMLPullStream ps = a.ExportNode();
            List<XMLPullStreamEvent> evs = new List<XMLPullStreamEvent>();
            // The loop stops at End; the expected events are start a, start a1, end, text x, end.
            for (XMLPullStreamEvent ev = ps.moveToNext(); ev != XMLPullStreamEvent.End; ev = ps.moveToNext())
            {
                if (ev == XMLPullStreamEvent.ElementStart && ps.Name.Name == "a")
                    Assert.Equal("w", ps.GetAttributeValue(1));
                evs.Add(ev);
            }
            Assert.Equal(new[] { XMLPullStreamEvent.ElementStart, XMLPullStreamEvent.ElementStart, XMLPullStreamEvent.ElementEnd,
                XMLPullStreamEvent.Text, XMLPullStreamEvent.ElementEnd }, evs);
            // Rebuilding a node from its exported stream gives a deep-equal copy.
            Assert.True(a.DeepEquals((Node) PullStreamConverter.buildNode(a.ExportNode()), null));
        }

        [Fact]
        public void IdRegistry()
        {
            XdmDocument d = Doc("<r><e xml:id='b'/><e xml:id=' a '/></r>");
            XdmElement r = (XdmElement) d.FirstChild;
            // The id value is whitespace-normalized, so ' a ' is found by looking up a.
            Assert.Same(F(d, "e", 1), Assert.Single(d.GetIdMatchingNodes("a", false)));
            Assert.Empty(d.GetIdMatchingNodes("zz", false));
            XdmElement x1 = E(d, "x1"), x2 = E(d, "x2");
            x1.SetAttribute(XdmAttribute.id, "k");
            x2.SetAttribute(XdmAttribute.id, "k");
            // Elements with ids are not registered until they are attached to the document.
            Assert.Empty(d.GetIdMatchingNodes("k", false));
            r.AppendChild(x1);
            r.PrependChild(x2);
            BasicNode[] k = d.GetIdMatchingNodes("k", false);
            // Matches come back in document order: x2 was prepended, so it precedes x1.
            Assert.Equal(new BasicNode[] { x2, x1 }, k);
            // Removing an id attribute, or removing an element that carries one, drops the
            // registration.
            x2.RemoveAttributeNode(XdmAttribute.id);
            r.RemoveChild(F(d, "e"));
            Assert.Same(x1, Assert.Single(d.GetIdMatchingNodes("k", false)));
            Assert.Empty(d.GetIdMatchingNodes("b", false));
        }
    }
}
