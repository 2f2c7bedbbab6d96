/*
 * Defines an in-memory node tree: XdmNode is the abstract base, XdmText holds a mutable string for
 * leaf nodes, and XdmProcessingInstruction adds a target to it. Each node keeps its CoreDataModel,
 * an _parent element and a _nextSibling link. Navigation by owner document, top node, base URI,
 * containment and document order all climb the _parent chain. Axis queries return new sequence
 * objects built over the node and a filter. Most members here return null, zero, false or nothing
 * by default, so each subclass overrides only what applies to its kind.
 */
namespace System.Qizx.Xdm
{
    
    
    /// <summary>
    /// Base of the node classes. The mutating members (AppendChild, InsertAfter, InsertBefore,
    /// ReplaceChild, PrependChild, RemoveChild, RemoveAll) do nothing here, and the ones that
    /// return a node just hand back the new child, so a kind that holds children has to override
    /// them.
    /// </summary>
    [Serializable()]
    public abstract class XdmNode:BasicNode, System.Collections.IEnumerable
    {
        public abstract override Qizx.Api.XdmNodeType NodeType {get;}
        public abstract override string NodeKind {get;}
        public abstract override bool IsElement {get;}
        public abstract NodeSequenceBase GetChildren();
        /// <summary>
        /// These one-line overrides map the Api member names onto the DOM-style members declared
        /// further down, so both spellings give the same answer.
        /// </summary>
        public override Qizx.Api.Node DocumentNode { get { return OwnerDocument; } }
        public override Qizx.Api.Util.XQDateTimeBase ValueAsMoment { get { return ValueAsDateTime; } }
        /// <summary>
        /// Null by default. FirstChild, FindChild and XdmNodeList all start from this call, so a
        /// kind with children must override it or they see none.
        /// </summary>
        public override BasicNode GetFirstChild() { return null; }
        public override Qizx.Api.Node GetParent() { return ParentNode; }
        public override string GetNamespacePrefix(string uri) { return GetPrefixOfNamespace(uri); }
        public override string GetNamespaceUri(string prefix) { return GetNamespaceOfPrefix(prefix); }
        public override Qizx.Api.Node[] GetAttributes() { return Attributes; }
        /// <summary>
        /// Converts the QName to an XmlQualifiedName and calls the overload that takes one, which
        /// returns null in this class.
        /// </summary>
        public override Qizx.Api.Node GetAttributeNode(Qizx.Api.QName name) { return GetAttributeNode((System.Xml.XmlQualifiedName)name); }
        private CoreDataModel _coreDataModel;
        /// <summary>
        /// Top, Contains, GetBaseUri, GetOwnerDocument and DocumentOrderCompareTo all climb through
        /// this link. SetNextSibling also copies it onto the sibling it links.
        /// </summary>
        internal XdmElement _parent;
        // Children sibling (null if none):
        internal XdmNode _nextSibling;
        
        ///<summary>returns the data model.</summary>
        ///<returns>a CoreDataModel
        ///</returns>
        internal CoreDataModel DataModel
        {
            get
            {
                return _coreDataModel;
            }
            
        }

        /// <summary>
        /// Minus one means no position has been assigned. DocumentOrderCompareTo uses it only when
        /// both nodes hold a value of zero or more; otherwise it falls back to a forward scan.
        /// </summary>
        internal int order = - 1;
        public XdmNode(CoreDataModel model)
        {
            
            _coreDataModel = model;
        }
        
        /// <summary>
        /// A node with no owner document gets a new, empty XmlSchemaSet on each read, so changes
        /// made to that set are not kept.
        /// </summary>
        public override System.Xml.Schema.XmlSchemaSet Schemas
        {
            get
            {
                XdmDocument doc = OwnerDocument;
                return (doc != null)?doc.Schemas:new System.Xml.Schema.XmlSchemaSet();
            }
            
        }

        public override string BaseURI
        {
            get
            {
                // The name looked up is "base" in the namespace given by NamespaceContext.XML. It
                // is searched on this node and then on its ancestors.
                IQName nm = IQName.GetQName(Qizx.Util.NamespaceContext.XML, "base");
                System.Qizx.Api.XdmNodeType type = NodeType;
                // Only documents and elements report a base URI; every other kind returns null.
                if (type != Qizx.Api.XdmNodeType.Document && type != Qizx.Api.XdmNodeType.Element)
                    return null;
                return GetBaseUri(this, nm);
            }
            
        }
        
        public virtual void  RemoveAll()
        {
        }

        public virtual bool Remote
        {
            get
            {
                return false;
            }
            
        }

        public override string DocumentURI
        {
            get
            {
                XdmDocument doc = OwnerDocument;
                return (doc != null)?doc.BaseURI:null;
            }
            
        }
        
        public override Qizx.Api.QName NodeName
        {
            get
            {
                return null;
            }
        }
        
        /// <summary>
        /// Only a DataModelException from StringValue is rewrapped through WrapDMException; any
        /// other exception passes through unchanged.
        /// </summary>
        public override string ValueAsString
        {
            get
            {
                try
                {
                    return StringValue;
                }
                catch (Qizx.Api.DataModelException ex)
                {
                    throw WrapDMException(ex);
                }
            }
            
        }

        /// <summary>
        /// Follows _parent until a node has none. For a detached subtree this is its root element,
        /// not a document. DocPosition and DocumentOrderCompareTo use it to tell whether two nodes
        /// share a tree.
        /// </summary>
        internal virtual XdmNode Top
        {
            get
            {
                XdmNode n = this;
                while (n._parent != null)
                {
                    n = n._parent;
                }
                return n;
            }
            
        }

        public virtual int DefinedNSCount
        {
            get
            {
                return 0;
            }
        }
        
        public virtual bool Atom
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// Every kind that does not override this throws; XdmText returns its string as characters.
        /// </summary>
        public override char[] CharValue
        {
            get
            {
                throw new SystemException("getChars of a non-atom");
            }
        }
        
        public virtual System.Object Value
        {
            get
            {
                return null;
            }
        }
        
        /// <summary>
        /// Minus one is the default for kinds that have no integer value.
        /// </summary>
        public virtual long IntegerValue
        {
            get
            {
                return - 1;
            }
        }
        
        /// <summary>
        /// Each read runs a new PushStreamToDOM export of this node, so two reads give two separate
        /// results.
        /// </summary>
        public override System.Object Object
        {
            get
            {
                return new Qizx.Api.Util.PushStreamToDOM().exportNode(this);
            }
        }
        
        /// <summary>
        /// Parses the string value as a duration. A parse failure becomes an EvaluationException
        /// that carries only the original message.
        /// </summary>
        public override Qizx.Api.Util.XQDuration Duration
        {
            get
            {
                try
                {
                    return Qizx.Api.Util.XQDuration.parseDuration(ValueAsString);
                }
                catch (Qizx.Api.Util.XQDateTimeException ex)
                {
                    throw new Qizx.Api.EvaluationException(ex.Message);
                }
            }
        }
        
        public override int AttributeCount
        {
            get
            {
                return 0;
            }
            
        }

        /// <summary>
        /// Shows the name when there is one, and the string value otherwise. A DataModelException
        /// is caught and shown inside double brackets, so that error never escapes ToString.
        /// </summary>
        public override System.String ToString()
        {
            try
            {
                return "Core " + NodeKind + " " + 
                    (NodeName != null?" name=" + NodeName:StringValue);
            }
            catch (Qizx.Api.DataModelException dme)
            {
                return "[[" + dme + "]]";
            }
        }

        /// <summary>
        /// Walks from node up through its parents. At the first node carrying the base attribute,
        /// it returns the value as is if uriConvert gives null or an absolute URI. Otherwise it
        /// passes the value to FileUtil.resolve together with the base computed recursively from
        /// that node's parent. A relative value on a child is therefore resolved against its
        /// ancestors' bases first. If no node carries the attribute, the model-level base URI is
        /// used.
        /// </summary>
        private string GetBaseUri(XdmNode node, IQName baseName)
        {
            for (XdmNode xn = node; xn != null; xn = xn._parent)
            {
                XdmNode bAtt = (xn.GetAttributeNode(baseName) as XdmNode);
                if (bAtt != null)
                {
                    string bv = bAtt.StringValue;
                    System.Uri u = Qizx.Util.Basic.FileUtil.uriConvert(bv);
                    if (u == null || u.IsAbsoluteUri)
                        return bv;
                    // need to be upstream resolved:
                    return Qizx.Util.Basic.FileUtil.resolve(GetBaseUri(xn._parent, baseName), bv);
                }
            }
            // _baseURI lives on the CoreDataModel, so a value stored there serves every node that
            // shares the same model.
            if (!string.IsNullOrEmpty(_coreDataModel._baseURI))
                return _coreDataModel._baseURI;
            
            XdmDocument doc = OwnerDocument;
            // When node is the document itself, this step is skipped, since it would ask that same
            // document for its BaseURI again. A non-empty document base is cached into the model
            // before it is returned.
            if (doc != null && node != doc)
            {
                string docBaseUri = doc.BaseURI;
                if (!string.IsNullOrEmpty(docBaseUri))
                {
                    _coreDataModel._baseURI = docBaseUri;
                }
            }
            return _coreDataModel._baseURI;
        }
        
        public override System.Qizx.Api.Node ParentNode
        {
            get
            {
                return _parent;
            }
            
        }

        public XdmNode FirstChild
        {
            get
            {
                return GetFirstChild() as XdmNode;
            }
            
        }
        
        /// <summary>
        /// Returns null for a node with no parent, and for its parent's _lastChild, even when
        /// _nextSibling still holds a reference. XdmNodeList relies on this null to stop.
        /// </summary>
        public override BasicNode NextSibling
        {
            get
            {
                return (_parent != null && _parent._lastChild != this)?_nextSibling:null;
            }
            
        }
        
        // 0 eq, <0 lt, >0 gt
        public override int DocumentOrderCompareTo(Qizx.Api.Node xnode)
        {
            // The same object compares equal. A node of another BasicNode kind is ordered by
            // DocPosition. Nodes in different trees are ordered by their tops' DocPosition, which
            // is the top's hash code, so order between trees is consistent for a pair of trees but
            // otherwise arbitrary.
            if (xnode == this)
                return 0;
            
            BasicNode that = (BasicNode) xnode;
            if (!(that is XdmNode))
                return Qizx.Util.Basic.Comparison.of(DocPosition(), that.DocPosition());
            
            XdmNode otherNode = (XdmNode) that;
            XdmNode top = Top;
            XdmNode otherTop = otherNode.Top;
            if (top != otherTop)
                // not in the same tree
                return Qizx.Util.Basic.Comparison.of(top.DocPosition(), otherTop.DocPosition());
            // an attribute comes after its element and before the element's children
            XdmNode px = NodeSequenceBase.IsAttr(this) ? _parent : this, py = NodeSequenceBase.IsAttr(otherNode) ? otherNode._parent : otherNode;
            // Runs only when at least one side was an attribute and the elements differ. An
            // attribute of an ancestor precedes the ancestor's descendants, and the mirror case
            // follows them. Any other pair is ordered by comparing the two elements. Example: with
            // @id on element e and child c of e, px is e, and e contains c, so the result is -1.
            if (px != py && (px != this || py != otherNode))
                return px != this && px.Contains(py) ? -1 : py != otherNode && py.Contains(px) ? 1 : px.DocumentOrderCompareTo(py);
            // An element against one of its own attributes: the element comes first.
            if (px == py && (px == this) != (py == otherNode))
                return px == this ? -1 : 1;
            
            if (order >= 0 && otherNode.order >= 0)
                return Qizx.Util.Basic.Comparison.of(order, otherNode.order);
            
            // Without assigned order numbers, the method walks forward from the other node through
            // NextNode. Reaching this node means the other came first, so it returns 1; otherwise
            // it returns -1. The cost grows with the distance between the two nodes.
            for (; otherNode != null; otherNode = (XdmNode) otherNode.NextNode)
                if (otherNode == this)
                    return 1;
            
            return - 1;
        }
        
        public override bool Contains(System.Qizx.Api.Node node)
        {
            // Walks upward from the given node, so this is ancestor-or-self containment: a node
            // contains itself. Nodes that are not XdmNode instances are never contained.
            if (!(node is XdmNode))
                return false;
            for (XdmNode n = (XdmNode) node; n != null; n = n._parent)
                if (n == this)
                    return true;
            return false;
        }
        
        public override bool Equals(System.Object that)
        {
            // Equality is by object identity, and GetHashCode keeps the base hash to stay
            // consistent with it.
            return this == that;
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool DeepEquals(Qizx.XQuery.XQItem item, Qizx.XQuery.ComparisonContext context)
        {
            // Non-node items are never deep-equal, and a DataModelException while comparing is
            // reported as false rather than thrown.
            if (!(item is Qizx.Api.Node))
                return false;
            
            try
            {
                return DeepEq(((BasicNode) item.GetNode()), context.getCollator());
            }
            catch (Qizx.Api.DataModelException)
            {
                return false;
            }
        }
        
        public override bool DeepEquals(System.Qizx.Api.Node item, System.Globalization.CompareInfo collator)
        {
            return DeepEq((BasicNode) item, collator);
        }
        
        public virtual bool DeepEq(BasicNode that, System.Globalization.CompareInfo collator)
        {
            // Kind and name must match first. A document then compares only its content, an
            // element compares its attributes and then its content, and every other kind compares
            // string values under the collator. Both container kinds are reached through a cast to
            // XdmElement.
            Qizx.Api.XdmNodeType type = NodeType;
            if (type != that.NodeType || NodeName != that.NodeName)
                return false;
            if (type == Qizx.Api.XdmNodeType.Document)
                return ((XdmElement) this).ContentEq(that, collator);
            if (type == Qizx.Api.XdmNodeType.Element)
                return ((XdmElement) this).AttributesEq(that, collator) && 
                ((XdmElement) this).ContentEq(that, collator);
            
            return ValueEq(that, collator);
        }
        
        protected internal virtual bool ValueEq(Qizx.Api.Node that, System.Globalization.CompareInfo collator)
        {
            // Equal means the collator-aware string comparison returns zero.
            return Qizx.XQuery.Dt.StringValue.compare(StringValue, that.StringValue, collator) == 0;
        }
        
        public override int DocPosition()
        {
            // All nodes of one tree share this value, because it is the hash code of their common
            // top node.
            return Top.GetHashCode();
        }

        /// <summary>
        /// Each axis method returns a new sequence object built over this node and the given
        /// filter.
        /// </summary>
        public override NodeSequenceBase GetAncestors(NodeFilter nodeTest)
        {
            return new Ancestors(this, nodeTest);
        }
        
        public override NodeSequenceBase GetAncestorsOrSelf(NodeFilter nodeTest)
        {
            return new AncestorsOrSelf(this, nodeTest);
        }
        
        public override NodeSequenceBase GetParent(NodeFilter nodeTest)
        {
            return new Parent(this, nodeTest);
        }
        
        public override NodeSequenceBase GetChildren(NodeFilter nodeTest)
        {
            return new Children(this, nodeTest);
        }
        
        public override NodeSequenceBase GetDescendants(NodeFilter nodeTest)
        {
            return new Descendants(this, nodeTest);
        }
        
        public override NodeSequenceBase GetDescendantsOrSelf(NodeFilter nodeTest)
        {
            return new DescendantsOrSelf(this, nodeTest);
        }
        
        public override NodeSequenceBase GetAttributes(NodeFilter nodeTest)
        {
            return new Attributes(this, nodeTest);
        }
        
        public override NodeSequenceBase GetFollowingSiblings(NodeFilter nodeTest)
        {
            return new FollowingSiblings(this, nodeTest);
        }
        
        public override NodeSequenceBase GetPrecedingSiblings(NodeFilter nodeTest)
        {
            return new PrecedingSiblings(this, nodeTest);
        }
        
        public override NodeSequenceBase GetFollowing(NodeFilter nodeTest)
        {
            return new Following(this, nodeTest);
        }
        
        public override NodeSequenceBase GetPreceding(NodeFilter nodeTest)
        {
            return new Preceding(this, nodeTest);
        }
        
        // from children chain
        internal virtual void  SetNextSibling(XdmNode sibling)
        {
            // Linking a sibling also gives it this node's parent, which keeps a children chain
            // under a single parent. Passing null only clears the link.
            _nextSibling = sibling;
            if (sibling != null)
                sibling._parent = _parent;
        }
        
        // can't really implement;
        public override BasicNode[] GetIdMatchingNodes(System.String id, bool idref)
        {
            // Callers get null here, not an empty array.
            return null;
        }

        // to be overriden when applicable
        public virtual void AddText(string text)
        {
        }
        
        // default empty
        public override string GetPrefixOfNamespace(string nsuri)
        {
            return null;
        }
        
        // default empty
        public override string GetNamespaceOfPrefix(string prefix)
        {
            return null;
        }
        
        // default empty
        public override void AddInScopeNamespacesTo(Qizx.Util.NamespaceContext nsContext)
        {
        }
        
        public override int AddNamespacesTo(Qizx.Util.NamespaceContext nsContext)
        {
            return 0;
        }
        
        public override int AddUsedNamespacesTo(Qizx.Util.NamespaceContext nsContext)
        {
            return 0;
        }
        
        public virtual Qizx.Api.Node Document()
        {
            return OwnerDocument;
        }
        
        public virtual Qizx.Api.Node Attribute(IQName name)
        {
            return GetAttributeNode(name);
        }
        
        public override Qizx.Api.XMLPullStream ExportNode()
        {
            return new NodePullStream(this);
        }
        
        public override BasicNode GetBasicNode()
        {
            return this;
        }
        
        /// <summary>
        /// A shared zero-length array, so its contents can never change.
        /// </summary>
        public static XdmNode[] EmptyArray = new XdmNode[0];
        
        public override int CompareTo(Qizx.XQuery.XQItem that,
            Qizx.XQuery.ComparisonContext context, int flags)
        {
            // The schema type of this node chooses a typed comparison, and the other item's value
            // is read in that same type. Any exception thrown on the way returns Comparison.ERROR.
            // Nodes with no schema type, and type codes not listed, fall through to the collator
            // string comparison at the end.
            try
            {
                Qizx.Api.IXdmSchemaInfo info = this.SchemaInfo;
                if (info != null && info.DataType != null)
                {
                    switch (info.DataType.TypeCode)
                    {
                        case System.Xml.Schema.XmlTypeCode.Decimal:
                            return this.ValueAsDecimal.CompareTo(that.ValueAsDecimal);

                        case System.Xml.Schema.XmlTypeCode.DateTime:
                            return this.ValueAsDateTime.CompareTo(that.ValueAsDateTime);

                        case System.Xml.Schema.XmlTypeCode.Time:
                            return Qizx.Api.Util.XQTime.parseTime(this.ValueAsString.Trim()).CompareTo(
                                Qizx.Api.Util.XQTime.parseTime(that.ValueAsString.Trim()));

                        case System.Xml.Schema.XmlTypeCode.Date:
                            return this.ValueAsDate.CompareTo(that.ValueAsDate);

                        case System.Xml.Schema.XmlTypeCode.Integer:
                        case System.Xml.Schema.XmlTypeCode.NonPositiveInteger:
                        case System.Xml.Schema.XmlTypeCode.Long:
                        case System.Xml.Schema.XmlTypeCode.Int:
                        case System.Xml.Schema.XmlTypeCode.Short:
                        case System.Xml.Schema.XmlTypeCode.Byte:
                        case System.Xml.Schema.XmlTypeCode.NonNegativeInteger:
                        case System.Xml.Schema.XmlTypeCode.UnsignedLong:
                        case System.Xml.Schema.XmlTypeCode.UnsignedShort:
                        case System.Xml.Schema.XmlTypeCode.UnsignedByte:
                        case System.Xml.Schema.XmlTypeCode.PositiveInteger:
                            return this.ValueAsInteger.CompareTo(that.ValueAsInteger);

                        case System.Xml.Schema.XmlTypeCode.Double:
                            return this.ValueAsDouble.CompareTo(that.ValueAsDouble);

                        case System.Xml.Schema.XmlTypeCode.Float:
                            // This node's float is widened to double and compared with the other
                            // item's double value.
                            return ((double) this.ValueAsFloat).CompareTo(that.ValueAsDouble);

                        case System.Xml.Schema.XmlTypeCode.GYearMonth:
                        case System.Xml.Schema.XmlTypeCode.GYear:
                        case System.Xml.Schema.XmlTypeCode.GMonthDay:
                        case System.Xml.Schema.XmlTypeCode.GDay:
                        case System.Xml.Schema.XmlTypeCode.GMonth:
                            return this.ValueAsMoment.CompareTo(that.ValueAsMoment);

                        // Durations are compared through ValueAsMoment, the same path the g-types
                        // above use.
                        case System.Xml.Schema.XmlTypeCode.Duration:
                        case System.Xml.Schema.XmlTypeCode.YearMonthDuration:
                        case System.Xml.Schema.XmlTypeCode.DayTimeDuration:
                            return this.ValueAsMoment.CompareTo(that.ValueAsMoment);

                        case System.Xml.Schema.XmlTypeCode.QName:
                            return this.ValueAsQName.CompareTo(that.ValueAsQName);

                        case System.Xml.Schema.XmlTypeCode.AnyAtomicType:
                            // For a union type, the string value is parsed with the type itself. A
                            // result that is a DateTime is compared as a dateTime when the text
                            // contains a T and as a date when it does not. Any other result breaks
                            // out to the string comparison.
                            if (info.DataType.Variety == System.Xml.Schema.XmlSchemaDatatypeVariety.Union)
                            {
                                string value = this.StringValue;
                                object val = info.DataType.ParseValue(value, 
                                    this.OwnerDocument.NameTable, 
                                    null);
                                if (val != null)
                                {
                                    if (val is System.DateTime)
                                    {
                                        if (value.Contains("T"))
                                        {
                                            return this.ValueAsDateTime.CompareTo(that.ValueAsDateTime);
                                        }
                                        else
                                        {
                                            return this.ValueAsDate.CompareTo(that.ValueAsDate);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch
            {
                return Qizx.XQuery.Op.Comparison.ERROR;
            }
            // With no context, a null collator is passed to the comparison.
            return Qizx.XQuery.Dt.StringValue.compare(this.ValueAsString, that.ValueAsString, (context != null)?context.getCollator():null);
        }

        public override System.Qizx.Api.Node GetAttributeNode(System.Xml.XmlQualifiedName name)
        {
            return null;
        }
        
        public override System.Qizx.Api.Node[] Attributes
        {
            get
            {
                return null;
            }
        }
        
        public virtual void  AppendChild(XdmNode child)
        {
        }
        
        public virtual XdmNode InsertAfter(XdmNode newChild, XdmNode refChild)
        {
            return newChild;
        }
        
        public virtual XdmNode InsertBefore(XdmNode newChild, XdmNode refChild)
        {
            return newChild;
        }
        
        public virtual XdmNode ReplaceChild(XdmNode newChild, XdmNode oldChild)
        {
            return newChild;
        }
        
        public virtual XdmNode PrependChild(XdmNode newChild)
        {
            return newChild;
        }
        
        public XdmNode LastChild
        {
            get
            {
                return GetLastChild() as XdmNode;
            }
        }
        
        public XdmDocument OwnerDocument
        {
            get
            {
                return GetOwnerDocument() as XdmDocument;
            }
        }
        
        /// <summary> Gets the Document that this (possibly XdmNode indirect)
        /// Node belongs to. If it belongs to none, this is
        /// the node itself when it is a Document, otherwise null.
        /// </summary>
        internal override System.Qizx.Api.Node GetOwnerDocument()
        {
            // Climbs one parent per call and stops at the first parent whose kind is Document. A
            // top node that is not a document gives null.
            if (_parent != null)
            {
                if (_parent.NodeType == System.Qizx.Api.XdmNodeType.Document)
                {
                    return (XdmDocument)_parent; // need to return its document
                }
                
                return _parent.GetOwnerDocument() as XdmDocument;
            }
            
            return this as XdmDocument;
        }
        
        public virtual void  RemoveChild(XdmNode childNode)
        {
        }
        
        internal virtual XdmNode FindChild(Qizx.Api.XdmNodeType type)
        {
            // Walks from FirstChild through NextNode and returns the first node of the requested
            // kind, or null if none is found.
            for (XdmNode child = FirstChild; child != null; 
                child = (XdmNode) child.NextNode)
            {
                if (child.NodeType == type)
                {
                    return child;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Each call makes a new cursor, so separate foreach loops never share a position.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return new XdmNodeList(this);
        }
        
        public virtual XdmNodeList Children
        {
            get
            {
                return new XdmNodeList(this);
            }
        }

        public override string OuterXml
        {
            get
            {
                
                // WriteTo serializes into memory. A null encoding makes XmlTextWriter write UTF-8,
                // which StreamReader reads back by default.
                using (System.IO.MemoryStream memStream = new System.IO.MemoryStream())
                {
                    using (System.Xml.XmlWriter xw = new System.Xml.XmlTextWriter(memStream, null))
                    {
                        WriteTo(xw);
                        // The flush must come before the rewind, or text still held in the
                        // writer's buffer would be missing from the result.
                        xw.Flush();
                        memStream.Position = 0;
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(memStream))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
            
        }
        
        public override string InnerText
        {
            get
            {
                return StringValue;
            }
            
            set
            {
                // Text and comment kinds are cast to XdmText, and attribute and namespace kinds to
                // XdmAttribute. Other kinds not listed, such as documents, ignore the value.
                switch (NodeType)
                {
                    case Qizx.Api.XdmNodeType.Comment:
                    case Qizx.Api.XdmNodeType.Text:
                        (this as XdmText)._strValue = value;
                        break;
                    case Qizx.Api.XdmNodeType.Attribute:
                    case Qizx.Api.XdmNodeType.Namespace:
                        (this as XdmAttribute)._strValue = value;
                        break;
                    case Qizx.Api.XdmNodeType.Element:
                        XdmElement xelem = (this as XdmElement);
                        // Removes the children from the last one backwards, then appends a single
                        // text node. The element must have an owner document, because
                        // CreateTextNode is called on it.
                        while (xelem.LastChild != null)
                            xelem.RemoveChild(xelem.LastChild);
                        xelem.AppendChild(xelem.OwnerDocument.CreateTextNode(value));
                        break;
                }
            }
        }
        
        public override string InnerXml
        {
            get
            {
                // Works like OuterXml but serializes only the content through WriteContentTo. The
                // setter below discards its value.
                using (System.IO.MemoryStream memStream = new System.IO.MemoryStream())
                {
                    using (System.Xml.XmlWriter xw = new System.Xml.XmlTextWriter(memStream, null))
                    {
                        WriteContentTo(xw);
                        xw.Flush();
                        memStream.Position = 0;
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(memStream))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
            
            set
            {
            }
        }
    }
    
    
    /// <summary>
    /// Leaf node with a mutable string value and no children or attributes. Namespace lookups are
    /// passed to the parent.
    /// </summary>
    [Serializable()]
    public class XdmText:XdmNode
    {
        public override string NodeKind
        {
            get
            {
                return "text";
            }
            
        }

        public override string LocalName
        {
            get
            {
                return "#text";
            }
        }
        public override System.String Name
        {
            get
            {
                return "#text";
            }
        }
        public override System.String NamespaceURI
        {
            get
            {
                return System.String.Empty;
            }
        }

        public override Qizx.Api.XdmNodeType NodeType
        {
            get
            {
                return Qizx.Api.XdmNodeType.Text;
            }
        }
        // mutable:
        internal System.String _strValue;

        /// <summary>
        /// doc must not be null, since its DataModel is read to build the node.
        /// </summary>
        internal XdmText(System.String text, XdmDocument doc):this(doc.DataModel, text)
        {
        }
        
        public override string StringValue
        {
            get
            {
                return _strValue;
            }
            
        }

        public virtual string TextValue
        {
            get
            {
                return _strValue;
            }
            set
            {
                this._strValue = value;
            }
            
        }

        public override char[] CharValue
        {
            get
            {
                return _strValue.ToCharArray();
            }
        }
        
        public override bool Atom
        {
            get
            {
                // True for this class's own Text kind. Subclasses with other kinds get an answer
                // that depends on where their kind falls in the enum's order.
                return NodeType >= Qizx.Api.XdmNodeType.Text;
            }
        }
        
        public virtual bool Whitespace
        {
            get
            {
                return false;
            }
        }
        
        internal XdmText(CoreDataModel model, string value):base(model)
        {
            this._strValue = value;
        }
        
        internal XdmText(CoreDataModel model):this(model, "")
        {
        }

        /// <summary>
        /// Appends to the current value, and replaces it when it is null or empty. Example: "ab"
        /// followed by AddText("c") gives "abc".
        /// </summary>
        public override void  AddText(System.String value)
        {
            if (System.String.IsNullOrEmpty(_strValue))
                _strValue = value;
            else
            {
                _strValue += value;
            }
        }
        
        public override NodeSequenceBase GetChildren()
        {
            return SSequence.emptySequence;
        }
        
        public override Qizx.Api.Node[] Attributes
        {
            get
            {
                return null;
            }
        }
        
        /// <summary>
        /// A detached text node resolves no prefixes or namespaces; an attached one asks its
        /// parent.
        /// </summary>
        public override System.String GetPrefixOfNamespace(System.String nsuri)
        {
            return (_parent == null)?null:_parent.GetPrefixOfNamespace(nsuri);
        }
        
        public override System.String GetNamespaceOfPrefix(System.String prefix)
        {
            return (_parent == null)?null:_parent.GetNamespaceOfPrefix(prefix);
        }
        
        public override bool IsElement
        {
            get
            {
                return false;
            }
        }
        
        public override System.String OuterXml
        {
            get
            {
                // The ampersand is escaped first so the ampersands of the later entities are not
                // escaped again. Example: "a<b&c" becomes "a&lt;b&amp;c". Quotes are left as they
                // are.
                return _strValue.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            }
            
        }
        
        public override System.String InnerText
        {
            get
            {
                return StringValue;
            }
            
            set
            {
                this._strValue = value;
            }
            
        }
        
        public override string InnerXml
        {
            get
            {
                // Unlike OuterXml, this returns the raw string, and the setter stores the text as
                // given without parsing any markup.
                return _strValue;
            }
            
            set
            {
                this._strValue = value;
            }
        }
        
        public override bool HasChildNodes
        {
            get
            {
                return false;
            }
        }
        
        public override void  WriteTo(System.Xml.XmlWriter w)
        {
            // XmlWriter.WriteString does the escaping for these writes.
            w.WriteString(_strValue);
        }
        
        public override void  WriteContentTo(System.Xml.XmlWriter w)
        {
            w.WriteString(_strValue);
        }
        
        public override System.String Prefix
        {
            get
            {
                return System.String.Empty;
            }
            
            set
            {
            }
        }
    }

    /// <summary>
    /// A text node whose string is the instruction's data. The extra target field supplies the node
    /// name.
    /// </summary>
    [Serializable()]
    public class XdmProcessingInstruction : XdmText
    {
        internal XdmProcessingInstruction(System.String target, System.String value, XdmDocument doc)
            : this(doc.DataModel, target, value)
        {
        }

        public override System.String NodeKind
        {
            get
            {
                return "processing-instruction";
            }

        }

        public override Qizx.Api.XdmNodeType NodeType
        {
            get
            {
                return Qizx.Api.XdmNodeType.ProcessingInstruction;
            }
        }

        public override Qizx.Api.QName NodeName
        {
            get
            {
                return IQName.GetQName(target);
            }

        }

        internal string target = "";

        /// <summary>
        /// A space separates target and data only when the data is non-empty. Example: target "x"
        /// with empty data gives "&lt;?x?&gt;", and with data "a" it gives "&lt;?x a?&gt;". The
        /// data is not escaped.
        /// </summary>
        public override System.String OuterXml { get { return "<?" + target + (_strValue.Length > 0 ? " " + _strValue : "") + "?>"; } }

        public override void WriteTo(System.Xml.XmlWriter w)
        {
            w.WriteProcessingInstruction(target, _strValue);
        }

        internal XdmProcessingInstruction(CoreDataModel model, System.String target, System.String value)
            : base(model, value)
        {
            this.target = target;
        }
    }
}
