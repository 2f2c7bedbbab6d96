/*
 * Models an XML element node in a linked in-memory tree and provides its name, attribute,
 * namespace, child, equality, serialization and schema behaviour. Children form a circular singly
 * linked list reached through the last child, whose next link points back to the first child.
 * Attributes and namespace nodes share one singly linked list, with ordinary attributes first and
 * namespace nodes after them. Namespace lookups search an element's own namespace nodes first and
 * then walk up the parent chain. Schema information is cached on the element's name object and is
 * filled in lazily from the schema set the first time it is read.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;
using System.Text;
using System.Collections;

using System.Qizx.Util;
using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>
    /// Any element node
    /// </summary>
    [Serializable]
    public class XdmElement : XdmNode
    {
        /// <summary>
        /// Shared zero-length result that Attributes returns when the element has no ordinary
        /// attributes, so no array is allocated in that case.
        /// </summary>
        private static Node[] EmptyNodes    = new Node[0];

        /// <summary>Qualified name for xsi:nil attribute</summary>
        public static readonly QName nil               = IQName.GetQName ("http://www.w3.org/2001/XMLSchema-instance", "nil");

        /// <summary>
        /// Name object registered with the owner document; it also carries the schema information
        /// returned by SchemaInfo, and a document node uses it to reach its owner.
        /// </summary>
        private XdmName _name;
        /// <summary>
        /// Tail of the circular child list: its next link is the first child, and it is null when
        /// there are no children.
        /// </summary>
        internal XdmNode _lastChild;
        /// <summary>
        /// Head of the singly linked list holding attributes followed by namespace nodes; the loops
        /// that start at FirstNS rely on every node after the first namespace node also being a
        /// namespace node.
        /// </summary>
        internal XdmAttribute _attributes;

        /// <summary>
        /// Returns true if this element has the attribute xsi nil set true
        /// </summary>
        virtual public bool IsNil
        {
            // Only the lexical values "true" and "1" count as nil; a missing attribute returns
            // null and therefore reads as false.
            get
            {
                string str = GetAttribute (nil);
                return (str == "true" || str == "1");
            }
            set
            {
                // The attribute changes only when the state actually changes, so setting true
                // twice leaves one xsi:nil attribute and setting false when it is absent does
                // nothing.
                if (IsNil != value) 
                {
                    if (value) SetAttribute (nil, "true");
                    else RemoveAttributeNode(nil);
                }
            }
        }

        /// <summary>
        /// The chained constructor first builds a name from the document's model; this body then
        /// replaces it with the supplied name object so that its schema information is kept. The
        /// empty flag is not used here.
        /// </summary>
        internal XdmElement (XdmName name, bool empty, XdmDocument doc)
            : this (doc.DataModel, name.InternalQName)
        {
            this._name = name;
        }

        /// <summary>
        /// Namespace URI of this node, empty string if none. 
        /// </summary>
        public override string NamespaceURI
        {
            get { return _name.NamespaceURI; }
        }
  
        /// <summary>
        /// Local name of this node. 
        /// </summary>
        public override string LocalName
        {
            get { return _name.LocalName; }
        }
        
        public override string Prefix
        {
            get { return _name.Prefix; }
            
            set 
            { 
                // Names are re-registered with the owner document rather than edited in place, so
                // a prefix change keeps the local name and namespace but passes no schema
                // information to the new name.
                _name = _name.OwnerDocument.AddXmlName (value, LocalName, NamespaceURI, null); 
            }
        }

        /// <summary>
        /// Qualified Name of this node in QName form (prefix:localname)
        /// </summary>
        public override string Name
        {
            // A null name yields an empty string rather than an exception.
            get { return _name == null ? string.Empty : _name.Name; }
        }

        /// <summary>
        /// All four public-facing constructors resolve their name through the owner document's
        /// AddXmlName before delegating, so equal names come from the document's registry.
        /// </summary>
        protected internal XdmElement (string qualifiedName, string namespaceURI,
                                    XdmDocument ownerDoc) 
            : this (ownerDoc.AddXmlName (qualifiedName, namespaceURI, null), 
                    true, ownerDoc)
        {
        }

        protected internal XdmElement (string qualifiedName, string namespaceURI,
                                    XdmDocument ownerDoc, IXdmSchemaInfo schemaInfo) 
            :  this (ownerDoc.AddXmlName (qualifiedName, namespaceURI, schemaInfo), 
                true, ownerDoc)
        {
        }

        protected internal XdmElement (string prefix, string localName, string namespaceURI,
                                    XdmDocument ownerDoc) 
            : this (ownerDoc.AddXmlName (prefix, localName, namespaceURI, null), 
                true, ownerDoc)
        {
        }

        protected internal XdmElement (string prefix, string localName, string namespaceURI,
                                    XdmDocument ownerDoc, IXdmSchemaInfo schemaInfo) 
            : this (ownerDoc.AddXmlName (prefix, localName, namespaceURI, schemaInfo), 
                    true, ownerDoc)
        {
        }

        /// <summary>
        /// "element"
        /// </summary>
        public override string NodeKind
        {
            get { return "element"; }
        }

        public override void RemoveAll()
        {
            // After the base class clears its state, both lists are dropped by nulling their
            // heads; the detached nodes still keep their own parent and next links.
            base.RemoveAll();
            _lastChild = null;
            _attributes = null;
        }

        /// <summary>
        /// Concatenation of all text (document order)
        /// </summary>
        public override string StringValue
        {
            get
            {
                // Builds the string value by walking each child subtree and collecting only text
                // nodes, so comments and processing instructions add nothing.
                StringBuilder buf = new StringBuilder();
                BasicNode first = GetFirstChild();
                BasicNode node = first;
                while (node != null)
                {
                    RecStringValue (node, buf);
                    node = node.NextSibling;
                }
                string sval = buf.ToString();
                // A schema default applies only when the element has no children at all; an
                // element with only an empty text child keeps its empty value.
                if (first == null && String.IsNullOrEmpty (sval))
                {
                    // Any failure during the schema lookup is swallowed, and the empty computed
                    // value is returned instead.
                    try 
                    {
                        if (SchemaInfo != null && SchemaInfo.SchemaElement != null)
                        {
                            sval = SchemaInfo.SchemaElement.DefaultValue;
                            return sval == null ? string.Empty : sval;
                        }
                    }
                    catch {}
                }
                return sval;
            }
        }

        public override string ValueAsString
        {
            get
            {
                // A schema declaration with no resolved data type means the element has no typed
                // value, so the XQuery error FOTY0012 is raised instead of falling back to the
                // base string.
                if (SchemaInfo.DataType == null && SchemaInfo.SchemaElement != null)
                {
                    throw new EvaluationException (IQName.GetQName (NamespaceContext.ERR, "FOTY0012"),
                                "argument node '" + Name + "' does not have a typed value.");
                }
                return base.ValueAsString;
            }
        }

        /// <summary>
        /// May return an empty QName for Document or pure textual nodes
        ///
        /// </summary>
        public override QName NodeName
        {
            get { return _name.InternalQName; }
        }

        public override int DefinedNSCount
        {
            get
            {
                // Counts only namespace nodes; ordinary attributes in the same list are skipped.
                int nss = 0;
                for (XdmNode at = _attributes; at != null; at = at._nextSibling)
                    if (at.NodeType == XdmNodeType.Namespace)
                        nss++;
                return nss;
            }
        }

        /// <summary>
        /// Returns the first namespace node in the attribute list, or null. Callers continue along
        /// the next links from here and cast every node to XdmNSAttribute, relying on namespace
        /// nodes forming the tail of the list.
        /// </summary>
        XdmNode FirstNS
        {
            get
            {
                for (XdmNode at = _attributes; at != null; at = at._nextSibling)
                    if (at.NodeType == XdmNodeType.Namespace)
                        return at;
                return null;
            }
        }

        /// <summary>
        /// Type Element for elements.
        /// </summary>
        public override XdmNodeType NodeType
        {
            get { return XdmNodeType.Element; }
        }

        /// <summary>
        /// False
        /// </summary>
        public override bool Atom
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// number of attributes of this element, excluding namespace nodes
        /// </summary>
        public override int AttributeCount
        {
            get
            {
                // Counts only ordinary attributes, so namespace declarations are excluded; for
                // example, a list holding two attributes and one namespace node gives 2.
                int nvals = 0;
                for (XdmNode at = _attributes; at != null; at = at._nextSibling)
                    if (at.NodeType == XdmNodeType.Attribute)
                        nvals++;
                return nvals;
            }
        }

        /// <summary>
        /// Core constructor reached by every other constructor. A document node registers itself as
        /// its model's owner document; any other node registers a copy of the given name, with no
        /// schema information, in the model's owner document.
        /// </summary>
        internal XdmElement (CoreDataModel model, IQName name)
            : base (model)
        {
            XdmDocument doc = model.OwnerDocument;
            // NodeType is virtual, so this branch depends on the runtime subclass. It is taken
            // when a document subclass is being constructed.
            if (NodeType == XdmNodeType.Document)
            {
                model._ownerDocument = (XdmDocument) this;
            }
            else
            {
                this._name = doc.AddXmlName (name.Prefix, name.Name, name.Namespace, null);
            }
        }

        /// <summary>
        /// Recursive helper for StringValue: element subtrees are descended depth first in document
        /// order, text nodes are appended, and all other node kinds are ignored.
        /// </summary>
        void RecStringValue (BasicNode node, StringBuilder buf)
        {
            if (node.IsElement)
            {
                for (BasicNode child = node.GetFirstChild(); child != null; child = child.NextSibling)
                    RecStringValue (child, buf);
            }
            else if (node.NodeType == XdmNodeType.Text)
                buf.Append (node.StringValue);
        }

        public override NodeSequenceBase GetChildren ()
        {
            // The sequence starts at the first child, which is null when the element is empty.
            return new SSequence (GetFirstChild() as XdmNode);
        }

        public override BasicNode GetFirstChild()
        {
            // The first child is found in constant time as the last child's next link, because the
            // child list is circular.
            XdmNode last = _lastChild;
            return last == null ? null : last._nextSibling;
        }

        /// <summary>
        /// Gets prefix associated with supplied namespace URI (lexical mapping)
        /// </summary>
        /// <param name="nsuri"></param>
        /// <returns>prefix</returns>
        public override string GetPrefixOfNamespace (string nsuri)
        {
            // Only namespace nodes are searched; the first one whose URI matches wins, and its
            // local name is the prefix.
            for (XdmNode at = FirstNS; at != null; at = at._nextSibling) 
            {
                XdmNSAttribute nsAt = (XdmNSAttribute) at;
                if (nsuri.Equals (nsAt._strValue))
                    return nsAt._name.LocalName;
            }
            // When no local declaration matches, the search continues up the ancestors; null means
            // no element in scope declares the URI.
            if (_parent != null)
            {
                return _parent.GetPrefixOfNamespace (nsuri);
            }
            return null;
        }

        /// <summary>
        /// Gets namespace URI associated with supplied prefix (lexical mapping)
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns>namespace URI</returns>
        public override string GetNamespaceOfPrefix (string prefix)
        {
            // Matches a prefix against each namespace node's local name and returns that node's
            // URI; as in GetPrefixOfNamespace, unmatched lookups move to the parent and end with
            // null at the root.
            for (XdmNode at = FirstNS; at != null; at = at._nextSibling) 
            {
                XdmNSAttribute nsAt = (XdmNSAttribute) at;
                if (prefix.Equals (nsAt._name.LocalName))
                    return nsAt.StringValue;
            }
            if (_parent != null)
            {
                return _parent.GetNamespaceOfPrefix (prefix);
            }
            return null;
        }

        /// <summary>Recursively add all namespaces visible from this node.</summary>
        public override void AddInScopeNamespacesTo (NamespaceContext nsContext)
        {
            RecAddInscopeNS (nsContext);
        }

        /// <summary>
        /// Parents are processed before this element, so any mapping this element declares is added
        /// after, and can supersede, an ancestor mapping with the same prefix.
        /// </summary>
        private void RecAddInscopeNS (NamespaceContext nsContext)
        {
            if (_parent != null)
                _parent.RecAddInscopeNS (nsContext);
            AddNamespacesTo (nsContext);
        }

        // specific version of AddNamespaceTo that does not call GetAttributeQName
        public override int AddNamespacesTo (NamespaceContext nsContext)
        {
            // Adds only the namespace nodes declared directly on this element and returns how many
            // were added.
            int nsAdded = 0;
            for (XdmNode at = FirstNS; at != null; at = at._nextSibling)
            {
                XdmNSAttribute ns = (XdmNSAttribute) at;
                nsContext.addMapping (ns._name.LocalName, ns.StringValue);
                nsAdded ++;
            }
            return nsAdded;
        }

        public override int AddUsedNamespacesTo (NamespaceContext nsContext)
        {
            int nsAdded = 0;

            // Collects the namespaces actually used by this element's name and by its ordinary
            // attributes. Each prefix is resolved through the in-scope declarations, so the
            // mapping may use a null prefix when none is declared.
            QName qn = this.NodeName;
            string ns = qn.Namespace;
            if (!(ns == string.Empty))
            {
                nsContext.addMapping (GetPrefixOfNamespace(ns), ns);
                nsAdded ++;
            }
            for (XdmNode at = _attributes; at != null; at = at._nextSibling)
            {
                qn = at.NodeName;
                ns = qn.Namespace;
                // Namespace nodes are skipped here because they declare namespaces rather than use
                // them, and names with no namespace add no mapping.
                if (ns != string.Empty && at.NodeType == XdmNodeType.Attribute)
                {
                    nsContext.addMapping (GetPrefixOfNamespace(ns), ns);
                    nsAdded ++;
                }
            }
            return nsAdded;
        }

        /// <summary>
        /// For efficient optimizing type tests.
        /// </summary>
        public override bool IsElement
        {
            get { return true; }
        }

        // per W3C: deep-equal() test
        internal virtual bool AttributesEq (BasicNode that, CompareInfo collator)
        {
            // Implements the attribute part of deep-equal: the counts must match, then each of the
            // other node's attributes is looked up here by name and compared with ValueEq under
            // the collator. For example, a="1" b="2" matches b="2" a="1", because order is
            // ignored.
            Node[] thatAttrs = that.Attributes;
            // A null attribute array on the other side counts as equal only when this element has
            // no ordinary attributes.
            if (thatAttrs == null)
                return AttributeCount == 0;
            if (thatAttrs.Length != AttributeCount)
                return false;
            int na = thatAttrs.Length;
            while (--na >= 0)
            {
                Node thatAttr = thatAttrs[na];
                QName qn      = thatAttr.NodeName;
                XdmNode thisAttr = (XdmNode) this.GetAttributeNode (qn);
                if (thisAttr == null || ! thisAttr.ValueEq (thatAttr, collator))
                    return false;
            }
            return true;
        }

        // per W3C: deep-equal() test
        internal virtual bool ContentEq (BasicNode that, CompareInfo collator)
        {
            // Walks both child lists in step, skipping comments and processing instructions on
            // each side, and compares the remaining children pairwise with DeepEq.
            BasicNode thatFirst = that.GetFirstChild();
            XdmNode thisChild = GetFirstChild() as XdmNode;
            while (thisChild != null)
            {
                XdmNodeType nt = thisChild.NodeType;
                if (nt == XdmNodeType.Comment || nt == XdmNodeType.ProcessingInstruction)
                {
                    // ignore regarding children equality
                }
                else
                {
                    // Advances the other side to its next significant child; running out before
                    // this side does means this element has more significant children, so the two
                    // are unequal.
                    while (true)
                    {
                        if (thatFirst == null)
                            return false;
                        nt = thatFirst.NodeType;
                        if (nt != XdmNodeType.Comment && nt != XdmNodeType.ProcessingInstruction)
                            break;
                        thatFirst = thatFirst.NextSibling;
                    }
                    if (! thisChild.DeepEq (thatFirst, collator))
                        return false;
                    thatFirst = thatFirst.NextSibling;
                }
                thisChild = thisChild.NextSibling as XdmNode;
            }
            // Trailing comments or processing instructions on the other side are skipped, so
            // equality holds only if both sides run out of significant children together.
            while (thatFirst != null && (thatFirst.NodeType == XdmNodeType.Comment || thatFirst.NodeType == XdmNodeType.ProcessingInstruction))
                thatFirst = thatFirst.NextSibling;
            return thatFirst == null;
        }

        // Finds a given attribute node having exactly the specified name.
        // If such an attribute does not exist, returns null.
        /// <summary>
        /// Gets Attribute node having supplied atomic name.
        /// </summary>
        /// <param name="name">expanded name</param>
        /// <returns>Node or null</returns>
        public override Node GetAttributeNode (XmlQualifiedName name)
        {
            // Only ordinary attributes can match; namespace nodes with the same name are passed
            // over.
            for (XdmNode at = _attributes; at != null; at = at._nextSibling)
                if (at.NodeName.Equals (name) && at.NodeType == XdmNodeType.Attribute)
                    return at;
            return null;
        }

        /// <summary>
        /// Gets Attribute node value
        /// </summary>
        /// <param name="name">LocalName</param>
        /// <param name="nsUri">Namespace URI</param>
        /// <returns>string value or null</returns>
        public string GetAttribute (string name, string nsUri)
        {
            // Compares local name and namespace URI as strings, so an attribute in no namespace
            // must be requested with an empty URI, as GetAttribute(string) does.
            for (XdmNode at = _attributes; at != null; at = at._nextSibling)
                if (at.NodeName.Name == name && at.NodeName.Namespace == nsUri &&  at.NodeType == XdmNodeType.Attribute)
                    return at.ValueAsString;
            return null;
        }

        /// <summary>
        /// Gets Attribute node value
        /// </summary>
        /// <param name="name">atomic name</param>
        /// <returns>string value or null</returns>
        public string GetAttribute (QName name)
        {
            // Unlike the other lookups, this one has no node-type filter and returns the value of
            // the first node in the list whose name equals the given name.
            for (XdmNode at = _attributes; at != null; at = at._nextSibling)
                if (name.Equals (at.NodeName))
                    return at.ValueAsString;
            return null;
        }

        /// <summary>
        /// True if this element has attributes or namespace nodes
        /// </summary>
        virtual public bool HasAttributes
        {
            get
            {
                // True even when the list holds only namespace nodes, so it can differ from
                // AttributeCount being non-zero.
                return _attributes != null;
            }
		}

        /// <summary>
        /// Removes attribute from this element.
        /// </summary>
        virtual public XdmAttribute RemoveAttributeNode (XdmAttribute oldAttr)
        {
            return RemoveAttributeNode (oldAttr.LocalName, oldAttr.NamespaceURI);
        }

        /// <summary>
        /// Removes attribute from this element.
        /// </summary>
        virtual public XdmAttribute RemoveAttributeNode (string localName, string namespaceURI)
        {
            // Unlinks the first node whose local name and namespace match, updating either the
            // previous node's link or the list head, and detaches it from this element.
            XdmNode at = _attributes;
            XdmNode prev = null;
            XdmAttribute att = null;
            while (at != null)
            {
                if (at.NodeName.Name == localName && at.NodeName.Namespace == namespaceURI)
                {
                    att = at as XdmAttribute;
                    
                    if (prev != null)
                    {
                        prev._nextSibling = at._nextSibling;
                    }
                    else
                    {
                        _attributes = at._nextSibling as XdmAttribute;
                    }
                    break;
                }
                prev = at;
                at = at._nextSibling;
            }
            // A removed attribute loses its parent but keeps its next link; null is returned when
            // nothing matched.
            if (att != null)
                att._parent = null;

            return att;
        }

        virtual public XdmAttribute RemoveAttributeNode (QName name)
        {
            return RemoveAttributeNode (name.Name, name.Namespace);
        }

        /// <summary>
        /// Sets an attribute. Replaces existing attribute if any.
        /// </summary>
        virtual public void SetAttribute (QName name, string value)
        {
            // An existing attribute is updated in place so that its position and identity are
            // kept. Otherwise a new attribute is created by the owner document, using the prefix
            // currently bound to its namespace, and inserted through AddAttribute.
            for (XdmNode at = _attributes; at != null; at = at._nextSibling) 
            {
                if (name.Equals (at.NodeName)) 
                {
                    XdmAttribute att = at as XdmAttribute;
                    if (att != null)
                    {
                        att.TextValue = value;
                        return;
                    }
                }
            }
            string pref = GetPrefixOfNamespace (name.Namespace);
            XdmAttribute newAtt = OwnerDocument.CreateAttribute (pref, name.Name, name.Namespace);
            newAtt.TextValue = value;
            this.AddAttribute (newAtt);
        }

        /// <summary>
        /// Sets an attribute. Replaces existing attribute if any.
        /// </summary>
        virtual public void SetAttribute (string localName, string namespaceURI, string value)
        {
            // Same update-or-create logic as the QName overload, but it matches by local name and
            // URI strings.
            for (XdmNode at = _attributes; at != null; at = at._nextSibling) 
            {
                if (at.NodeName.Name == localName && at.NodeName.Namespace == namespaceURI) 
                {
                    XdmAttribute att = at as XdmAttribute;
                    if (att != null)
                    {
                        att.TextValue = value;
                        return;
                    }
                }
            }

            string pref = GetPrefixOfNamespace (namespaceURI);
            XdmAttribute newAtt = OwnerDocument.CreateAttribute (pref, localName, namespaceURI);
            newAtt.TextValue = value;
            this.AddAttribute (newAtt);
        }

        /// <summary>Gets attribute value.</summary>
        /// <param name="name">local name of an attribute in no namespace</param>
        /// <returns>string value or null</returns>
        public string GetAttribute (string name)
        {
            return GetAttribute (name, String.Empty);
        }

        public override Node[] Attributes
        {
            get
            {
                // The array is sized from AttributeCount and filled in list order with ordinary
                // attributes only, so its length equals the count and no slot is left empty.
                int nas = this.AttributeCount;
                if (nas == 0)
                    return EmptyNodes;
                Node[] atts = new Node[nas];
                XdmNode at = _attributes;
                int i = 0;
                while (at != null)
                {
                    if (at.NodeType == XdmNodeType.Attribute)
                        atts[i++] = at;
                    at = at._nextSibling;
                }
                return atts;
            }
        }

        // DOM LEVEL 2
        /// <summary>
        /// For internal use only.
        /// </summary>
        virtual public void SetAttributes (XdmAttribute attr)
        {
            // Replaces the whole list and makes this element the parent of each node. The node
            // passed in must be the head of a list built only from XdmAttribute nodes, because of
            // the cast used for each next link.
            _attributes = attr;
            while (attr != null)
            {
                attr._parent = this;
                attr = (XdmAttribute) attr._nextSibling;
            }
        }

        // adds ns at the end of the attribute list
        virtual public bool AddNamespace (XdmNSAttribute ns)
        {
            // Scans the whole list both to reject a duplicate namespace node and to find the tail,
            // where the new node is placed. It returns false when a duplicate exists and true
            // after inserting.
            XdmAttribute prev = null;
            for (XdmAttribute at = _attributes; at != null; 
                        prev = at, at = (XdmAttribute)at._nextSibling)
            {
                if (at.NodeType == XdmNodeType.Namespace)
                {
                    if (at.NodeName == ns.NodeName)
                        return false;
                }
            }

            // A null prev means the list was empty, so the namespace node becomes the head.
            if (prev == null)
            {
                ns._nextSibling = _attributes;
                _attributes = ns;
            }
            else
            {
                ns._nextSibling = prev._nextSibling;
                prev._nextSibling = ns;
            }
            return true;
        }

        // Adds the given attribute before the namespace nodes, or replaces the value of an existing one
        virtual public bool AddAttribute (XdmAttribute attr)
        {
            // Namespace nodes go to the tail through AddNamespace; ordinary attributes are
            // inserted at the end of the ordinary attributes, just before the first namespace
            // node, which keeps the ordering the FirstNS loops rely on.
            if (attr.NodeType == XdmNodeType.Namespace)
            {
                return AddNamespace (attr as XdmNSAttribute);
            }
            // An xml:id-style attribute is registered with the owner document before the duplicate
            // check runs, so this also happens when only an existing value is replaced.
            if (XdmAttribute.id.Equals (attr.NodeName))
                OwnerDocument.AddIdAttribute (attr);

            XdmAttribute prev = null;
            for (XdmAttribute at = _attributes; at != null; 
                        prev = at, at = (XdmAttribute)at._nextSibling)
            {
                if (at.NodeType == XdmNodeType.Namespace)
                {
                    // reached preceding nss, just insert here
                    break; 
                }
                // Names are compared by reference to the internal qualified name. On a match only
                // the string value is copied into the existing node, the argument is not attached,
                // and the method returns false.
                if (at._name.InternalQName == attr._name.InternalQName)
                {
                    // replace value
                    at._strValue = attr._strValue;
                    return false;
                }
            }
            // A null prev means the new attribute belongs at the head, either because the list was
            // empty or because its first node is a namespace node.
            if (prev == null)
            {
                attr._nextSibling = _attributes;
                _attributes = attr;
            }
            else
            {
                attr._nextSibling = prev._nextSibling;
                prev._nextSibling = attr;
            }
            attr._parent = this;
            return true;
        }

        /// <summary>
        /// (Not used currently by the Indexer)
        /// </summary>
        public override void AddText (string value)
        {
            throw new SystemException ("addText on an element");
        }

        /// <summary>
        /// Append a child node to this node's children.
        /// </summary>
		/// <param name="newChild">node to add</param>
        public override void AppendChild(XdmNode newChild)
        {
            // A document has no owner document, so it acts as its own owner for the ownership
            // check below.
            XdmDocument owner = OwnerDocument;
            if (owner == null) 
                owner = this as XdmDocument;
            
            // Appending this element or one of its ancestors would create a cycle, so it is
            // ignored silently.
            if (this == newChild || AncestorNode (newChild)) 
				return;

            // The node is detached from its current parent first, so it is never linked into two
            // child lists.
            if (newChild._parent != null)
            {
                newChild._parent.RemoveChild (newChild);
            }

            // Nodes owned by another document are rejected silently; by that point they have
            // already been removed from their previous parent.
            XdmDocument newChildOwner = newChild.OwnerDocument;
            if (newChildOwner != null && newChildOwner != owner && newChildOwner != this)
                return;

            // Splices the node in after the current last child and makes it the new tail. For
            // example, with children A and B (tail B, B→A), appending C gives C→A, B→C and tail C.
            XdmNode last = LastChild;
            
			// Empty
            if (last == null) 
            {
                // A single child links to itself, which keeps the list circular.
                newChild._nextSibling = newChild;
                _lastChild = newChild;
                newChild._parent = this;
            }
			else 
			{
                newChild._nextSibling = last._nextSibling;
                last._nextSibling = newChild;
                _lastChild = newChild;
                newChild._parent = this;
            }
        }

        /// <summary>
        /// Inserts the node newChild after the existing child node refChild. 
        /// </summary>
        /// <param name="newChild">node to add</param>
        /// <param name="refChild">node already added to this node instance</param>
        /// <returns>inserted node (same as newChild)</returns>
        public override XdmNode InsertAfter (XdmNode newChild, XdmNode refChild)
        {
            // Follows the same cycle, detach and ownership checks as AppendChild, then requires
            // refChild to be a child of this element.
            if (refChild == null)
                throw new ArgumentNullException ("refChild is null.");

            XdmDocument owner = this.OwnerDocument;
            if (owner == null) 
                owner = this as XdmDocument;

            if (this == newChild || AncestorNode (newChild)) 
                return newChild;

            if (newChild._parent != null)
            {
                newChild._parent.RemoveChild (newChild);
            }

            XdmDocument newChildOwner = newChild.OwnerDocument;
            if (newChildOwner != null && newChildOwner != owner && newChildOwner != this)
                return newChild;

            if (refChild == null || refChild.ParentNode != this)
            {
                throw new ArgumentException ("refChild is not a child node of current node.");
            }
            // Splices newChild between refChild and its former successor; when refChild was the
            // tail, newChild becomes the tail, and its next link already points to the first
            // child.
            XdmNode oldNext = refChild._nextSibling;
            
            refChild._nextSibling = newChild;
            newChild._nextSibling = oldNext;

            if (refChild == _lastChild)
                _lastChild = newChild;

            newChild._parent = this;
            
            if (refChild == _lastChild)
                _lastChild = newChild;
            return newChild;
        }
  
        /// <summary>
        /// Inserts the node newChild before the existing child node refChild. 
        /// </summary>
        /// <param name="newChild">node to add</param>
        /// <param name="refChild">node already added to this node instance</param>
        /// <returns>inserted node (same as newChild)</returns>
        public override XdmNode InsertBefore (XdmNode newChild, XdmNode refChild)
        {
            if (refChild == null)
                throw new ArgumentNullException ("refChild is null.");

            XdmDocument owner = this.OwnerDocument;
            if (owner == null) 
                owner = this as XdmDocument;

            if (this == newChild || AncestorNode (newChild)) 
                return newChild;

            if (newChild._parent != null)
            {
                newChild._parent.RemoveChild (newChild);
            }

            XdmDocument newChildOwner = newChild.OwnerDocument;
            if (newChildOwner != null && newChildOwner != owner && newChildOwner != this)
                return newChild;

            if (refChild == null || refChild.ParentNode != this)
            {
                throw new ArgumentException ("refChild is not a child node of current node.");
            }
            // The predecessor is found by scanning from the first child. When refChild is the
            // first child there is none, so the tail's next link is redirected and newChild
            // becomes the new first child.
            XdmNode oldPrev = refChild.PreviousSibling as XdmNode;

            newChild._nextSibling = refChild;
            newChild._parent = this;
            if (oldPrev != null)
                oldPrev._nextSibling = newChild;
            else
                this._lastChild._nextSibling = newChild;
            return newChild;
        }
  
        /// <summary>
        /// Replaces the existing child node oldChild with newChild. 
        /// </summary>
        /// <returns>reference to newChild or null</returns>
        public override XdmNode ReplaceChild (XdmNode newChild, XdmNode oldChild)
        {
            // Same cycle, detach and ownership checks as AppendChild. If oldChild is null or not a
            // child of this element, newChild is appended instead of replacing anything.
            XdmDocument owner = this.OwnerDocument;
            if (owner == null) 
                owner = this as XdmDocument;

            if (this == newChild || AncestorNode (newChild)) 
                return newChild;

            if (newChild._parent != null)
            {
                newChild._parent.RemoveChild (newChild);
            }

            XdmDocument newChildOwner = newChild.OwnerDocument;
            if (newChildOwner != null && newChildOwner != owner && newChildOwner != this)
                return newChild;

            if (oldChild == null || oldChild.ParentNode != this)
            {
                AppendChild (newChild);
                return newChild;
            }
            // The predecessor is found by scanning before any links change, so that it can be
            // redirected to newChild.
            XdmNode oldPrev = oldChild.PreviousSibling as XdmNode;

            // When oldChild is the only child, its next link points to itself, so newChild must
            // point to itself to keep the list circular.
            newChild._nextSibling = oldChild._nextSibling == oldChild ? newChild : oldChild._nextSibling;
            newChild._parent = this;
            // oldChild loses its parent, but its next link is left unchanged.
            oldChild._parent = null;

            // With no predecessor, oldChild was the first child, so the tail's next link now leads
            // to newChild.
            if (oldPrev != null)
                oldPrev._nextSibling = newChild;
            else
                this._lastChild._nextSibling = newChild;
            // When the tail is replaced, newChild becomes the new tail.
            if (this._lastChild == oldChild)
                this._lastChild = newChild;
            return newChild;
        }

        /// <summary>
        /// Inserts the node newChild at the start of the list of child nodes. 
        /// </summary>
        /// <returns>reference to newChild or null</returns>
        public override XdmNode PrependChild (XdmNode newChild)
        {
            // Same checks as AppendChild, then newChild is linked in right after the tail, which
            // makes it the first child; the tail itself stays the same.
            XdmDocument owner = this.OwnerDocument;
            if (owner == null) 
                owner = this as XdmDocument;
            
            if (this == newChild || AncestorNode (newChild)) 
                return newChild;

            if (newChild._parent != null)
            {
                newChild._parent.RemoveChild (newChild);
            }

            XdmDocument newChildOwner = newChild.OwnerDocument;
            if (newChildOwner != null && newChildOwner != owner && newChildOwner != this)
                return newChild;

            XdmNode last = LastChild;
            
			// Empty
            if (last == null) 
            {
                // For an empty element, newChild becomes the only child, pointing to itself as
                // both first and last.
                newChild._nextSibling = newChild;
                _lastChild = newChild;
                newChild._parent = this;
            }
			else 
			{
                newChild._nextSibling = last._nextSibling;
                last._nextSibling = newChild;
                newChild._parent = this;
            }
            return newChild;
        }

        /// <summary>
        /// Removes the child node indicated by childNode from this element's
        /// list of child nodes.
        /// </summary>
        /// <param name="childNode">descendant node to remove</param>
        public override void RemoveChild (XdmNode childNode)
        {
            // Requests for nodes that are not direct children of this element, or that belong to
            // another document, return without doing anything.
            XdmDocument owner = this.OwnerDocument;
            if (owner == null) 
                owner = this as XdmDocument;

            if (this == childNode ||  childNode._parent != this) 
                return;
            
            XdmDocument childOwner = childNode.OwnerDocument;
            if (childOwner != null && childOwner != owner && childOwner != this)
                return;
            
            // The tail is read before the list is changed, so the unlink steps can restore
            // circularity.
            XdmNode last = LastChild;
            XdmNode first = GetFirstChild() as XdmNode;

            // The only child is removed by emptying the list.
            if (first==last && first == childNode){
                this._lastChild = null;
                childNode._parent = null;
                childNode._nextSibling = null;
                return;
            }

            XdmNode prev = null, next = null;
            
			// Walks from the first child and tracks the predecessor. The loop relies on
			// NextSibling returning null at the tail to stop.
			for (XdmNode i = first; i != null; i = (XdmNode) i.NextSibling)
			{
                if (i == childNode) 
				{
                    // Removing the first child points the tail at the second child, which becomes
                    // the new first child.
                    if (i == first)
					{
                        next = i.NextSibling as XdmNode;
                        last._nextSibling = next;
                        break;
                    }
                    // Removing the tail makes its predecessor the new tail, pointing back to the
                    // first child.
                    if (i == last)
					{
                        prev._nextSibling = first;
                        this._lastChild = prev;
                        break;
                    }

                    next = i.NextSibling as XdmNode;
                    prev._nextSibling = next;
                    break;
                }
                prev = i;
            }
            // The removed node is fully detached, with both its parent and next links cleared.
            childNode._parent = null;
            childNode._nextSibling = null;
        }

        // returns true if node is a proper ancestor of this.
        internal bool AncestorNode (XdmNode node)
        {
            // Walks up the parent chain. The check against this ends the walk if the chain ever
            // loops back here, and the method returns true only when the node is a proper
            // ancestor.
            for (XdmNode p = this._parent; p != null && p != this; p = p._parent)
            {
                if (p == node)
                {
                    return true;
                }
            }
            return false;
        }

		internal override Node GetLastChild (){
			return this._lastChild;
		}
        /// <summary>
        /// Hides the raw circular link: the parent's last child reports no next sibling, and so
        /// does a node with no parent.
        /// </summary>
        public XdmNode NextSibling
        {
            get
            {
                if (_parent != null && _parent.GetLastChild() != this) 
                    return _nextSibling;
                return null;
            }
        }

        internal override Node GetPreviousSibling (){
            // There are no back links, so the previous sibling is found by a linear scan of the
            // parent's children, which costs time proportional to the number of children.
            for (XdmNode sibling = _parent != null ? _parent.FirstChild : null; sibling != null; sibling = (XdmNode) sibling.NextSibling)
            {
                if (sibling.NextSibling == this)
                    return sibling;
            }
            return null;

        }

        public override void WriteTo (XmlWriter w)
        {

            // Writes the start tag, then namespace declarations, then ordinary attributes in list
            // order, then content.
            w.WriteStartElement (_name.Prefix, _name.LocalName, _name.NamespaceURI);

            // NAMESPACE HANDLING:
            for (XdmNode at = FirstNS; at != null; at = at._nextSibling)
            {
                XdmNSAttribute ns = (XdmNSAttribute) at;
                ns.WriteTo (w);
            }
            // The count guard only skips the loop when no ordinary attributes exist; the loop
            // itself also filters out namespace nodes.
            if (AttributeCount > 0){

                // ATTRIBUTE HANDLING:
                for (XdmAttribute at = _attributes; at != null; at = (XdmAttribute)at._nextSibling)
                {
                    if (at.NodeType == XdmNodeType.Attribute)
                        at.WriteTo (w);
                }
            }
            // CONTENT HANDLING:
            if (FirstChild == null)
                w.WriteEndElement ();
            else
            {
                // An element with children is closed with WriteFullEndElement, while a childless
                // element gets WriteEndElement, which XmlWriter may emit as a self-closing tag.
                WriteContentTo (w);
                w.WriteFullEndElement ();
            }
        }

        public override void WriteContentTo (XmlWriter w)
        {
            // Each child serializes itself in order, and the loop stops when NextSibling returns
            // null at the tail.
            for (XdmNode child = FirstChild; child != null; child = child.NextSibling as XdmNode) 
            {
                child.WriteTo (w);
            }
        }

        public override IXdmSchemaInfo SchemaInfo
        {
            get
            {
                // The cached information lives on the name object. Only when its validity is
                // NotKnown are the schemas for this element's namespace searched for a global
                // declaration with this name.
                IXdmSchemaInfo info = _name;
                if (info.Validity == XmlSchemaValidity.NotKnown)
                {
                    XmlSchemaSet schemas = this.Schemas;
                    ICollection nsSchemas = schemas.Schemas (NamespaceURI);
                    foreach (XmlSchema schema in nsSchemas)
                    {
                        XmlSchemaObject decl = schema.Elements[NodeName];
                        if (decl != null)
                        {
                            // The first matching declaration is treated as valid, and its data
                            // type is resolved from the schema set. The result is stored on the
                            // name object, so later reads skip the lookup.
                            XdmSchemaInfo info2 = new XdmSchemaInfo();
                            XmlSchemaElement element = decl as XmlSchemaElement;
                            info2.SchemaElement = element;
                            info2.Validity = XmlSchemaValidity.Valid;
                            info2.DataType = schemas.GetDataType (element);
                            _name.Update (info2);
                            return _name;
                        }
                    }
                }
                // When no declaration is found, the unchanged information is returned, so the
                // lookup runs again on the next read.
                return info;
            }
        }

        internal override Node GetOwnerDocument()
        {
            // A document node is its own owner; every other element gets its owner through its
            // registered name object.
            return NodeType == XdmNodeType.Document ? this : _name.OwnerDocument;
        }

        /// <returns>owner document</returns>
        public XdmDocument OwnerDocument
        {
            get
            {
                // Same rule as GetOwnerDocument, typed as XdmDocument for the mutation methods
                // that need to compare owners.
                return NodeType == XdmNodeType.Document ? this as XdmDocument : _name.OwnerDocument;
            }
        }
    }

}
