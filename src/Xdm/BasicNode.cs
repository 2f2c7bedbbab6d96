using System.Qizx.Api;
using System.Qizx.Api.Util;
using System.Qizx.Util;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.Xdm
{
	/// <seealso cref="Node">
	/// </seealso>
	[Serializable]
	public abstract class BasicNode:Qizx.Api.Node, XQItem, Qizx.Api.Item
	{
		/// <seealso cref="Node.ValueType()">
		/// </seealso>
		public virtual Qizx.Api.ItemType ValueType
		{
			get
			{
				return ItemType;
			}
			
		}
		/// <seealso cref="Node.ItemType()">
		/// </seealso>
		public virtual XQItemType ItemType
		{
			// Data model failures surface as EvaluationException.
			get
			{
				try
				{
					return Qizx.XQuery.Dt.NodeType.getTypeByKind(NodeType);
				}
				catch (DataModelException e)
				{
					throw WrapDMException(e);
				}
			}
			
		}
		/// <seealso cref="Node.StringValue()">
		/// </seealso>
		public abstract override string StringValue { get; }
		/// <summary>
		/// Only a zero-length string value yields false; any other content is true.
		/// </summary>
		public override bool ValueAsBoolean
		{
			get
			{
				return ValueAsString.Length != 0;
			}
			
		}
		/// <seealso cref="Node.ValueAsFloat()">
		/// </seealso>
		public override float ValueAsFloat
		{
			// These conversions parse ValueAsString, and parse errors from Conversion propagate to
			// the caller.
			get
			{
				return Conversion.toFloat(ValueAsString);
			}
			
		}
		/// <seealso cref="Node.ValueAsDouble()">
		/// </seealso>
		/// <throws>  QueryException if there is an error in the cast </throws>
		public override double ValueAsDouble
		{
			get
			{
				return Conversion.toDouble(ValueAsString);
			}
			
		}
        /// <summary>
        /// There is no numeric value at this level; subclasses may override.
        /// </summary>
        public virtual double DoubleByRules
        {
            get
            {
                return double.NaN;
            }
        }
		/// <seealso cref="Node.ValueAsInteger()">
		/// </seealso>
		/// <throws>  QueryException if there is an error in the cast </throws>
		public override long ValueAsInteger
		{
			get
			{
				return Conversion.toInteger(ValueAsString);
			}
			
		}
		/// <seealso cref="Node.ValueAsDecimal()">
		/// </seealso>
		/// <throws>  QueryException if there is an error in the cast </throws>
		public override decimal ValueAsDecimal
		{
			get
			{
				return Conversion.toDecimal(ValueAsString, true);
			}
			
		}
		/// <summary>
		/// A "prefix:local" value resolved through the namespaces in scope of this node.
		/// </summary>
		public override QName ValueAsQName
		{
			get
			{
				string prefix, local;
				Qizx.Extensions.XmlHelper.Split(ValueAsString, out prefix, out local);
				return Xdm.IQName.GetQName(GetNamespaceOfPrefix(prefix) ?? string.Empty, local);
			}
			
		}
		/// <summary>
		/// -1 and null mean no stored atomic value at this level.
		/// </summary>
		public virtual long LongAtomValue
		{
			get
			{
				return - 1;
			}
			
		}
		public virtual System.Object AtomValue
		{
			get
			{
				return null;
			}
			
		}
		/// <summary>
		/// Surrounding whitespace is trimmed before parsing, so padded dates still parse.
		/// </summary>
		public virtual XQDate ValueAsDate
		{
			get
			{
				return XQDate.parseDate(ValueAsString.Trim());
			}
			
		}
		public virtual XQDateTime ValueAsDateTime
		{
			get
			{
				return XQDateTime.ParseDateTime(ValueAsString.Trim());
			}
		}

		// abstract methods being implemented in children:
		public abstract override XdmNodeType NodeType { get; }
		public abstract string BaseURI { get; }
		public abstract override QName NodeName { get; }
		public abstract override string ValueAsString { get; }
		public abstract Qizx.Api.Node DocumentNode { get; }
		/// <seealso cref="Node.Duration()">
		/// </seealso>
		public abstract XQDuration Duration { get; }
		/// <seealso cref="Node.NodeKind()">
		/// </seealso>
		public abstract string NodeKind { get; }
		/// <seealso cref="Node.Object()">
		/// </seealso>
		/// <throws>  QueryException if there is an error </throws>
		public abstract System.Object Object { get; }
		/// <seealso cref="Node.ValueAsMoment()">
		/// </seealso>
		public abstract XQDateTimeBase ValueAsMoment { get; }

		/// <seealso cref="Node.DocumentURI()">
		/// </seealso>
		public abstract string DocumentURI { get; }
		/// <seealso cref="Node.AttributeCount()">
		/// </seealso>
		public abstract int AttributeCount { get; }
		/// <seealso cref="Node.CharValue()">
		/// </seealso>
		public abstract char[] CharValue { get; }

        /// <summary>Returns the first child node of this node.
        /// </summary>
        /// <returns> the first child node w.r.t. document ordering, or null if no such node exists </returns>
        public abstract BasicNode GetFirstChild();
        /// <summary>
        /// Returns the next sibling node or null if there is no more sibling.
        /// </summary>
        public abstract BasicNode NextSibling { get; }

		/// <summary> Gets the parent node if it is included in the supplied nodefilter.
		/// 
		/// </summary>
		/// <param name="nodeFilter">
		/// a node filter
		/// </param>
		/// <returns> parent node if it is present and included in 'nodeFilter' ; null otherwise.
		/// </returns>
		public abstract NodeSequenceBase GetParent(NodeFilter nodeFilter);

        /// <summary>
        /// Returns an iterator over ancestor nodes matching the specified filter.
        /// </summary>
        /// <param name="nodeFilter">a filter (should not be null)</param>
        /// <returns> an iterator</returns>
		public abstract NodeSequenceBase GetAncestors(NodeFilter nodeFilter);
        /// <summary>
        /// Returns an iterator over ancestor and self nodes matching the specified nodefilter.
        /// </summary>
        /// <param name="nodeFilter">a node filter (should not be null)</param>
        /// <returns> an iterator</returns>
		public abstract NodeSequenceBase GetAncestorsOrSelf(NodeFilter nodeFilter);
        /// <summary>
        /// Returns an iterator over attribute nodes matching the specified nodefilter.
        /// </summary>
        /// <param name="nodeFilter">a node filter (should not be null)</param>
        /// <returns> an iterator</returns>
        public abstract NodeSequenceBase GetAttributes(NodeFilter nodeFilter);
        /// <summary>
        /// Returns an iterator over child nodes matching the specified nodefilter.
        /// </summary>
        /// <param name="nodeFilter">a node filter (should not be null)</param>
        /// <returns> an iterator</returns>
		public abstract NodeSequenceBase GetChildren(NodeFilter nodeFilter);
        /// <summary>
        /// Returns an iterator over descendant nodes matching the specified nodefilter.
        /// </summary>
        /// <param name="nodeFilter">a node filter (should not be null)</param>
        /// <returns> an iterator</returns>
        public abstract NodeSequenceBase GetDescendants(NodeFilter nodeFilter);
        /// <summary>
        /// Returns an iterator over descendant or self nodes matching the specified nodefilter.
        /// </summary>
        /// <param name="nodeFilter">a node filter (should not be null)</param>
        /// <returns> an iterator</returns>
		public abstract NodeSequenceBase GetDescendantsOrSelf(NodeFilter nodeFilter);
        /// <summary>
        /// Returns an iterator over following nodes matching the specified nodefilter.
        /// </summary>
        /// <param name="nodeFilter">a node filter (should not be null)</param>
        /// <returns> an iterator</returns>
        public abstract NodeSequenceBase GetFollowing(NodeFilter nodeFilter);
        /// <summary>
        /// Returns an iterator over following-sibling nodes matching the specified nodefilter.
        /// </summary>
        /// <param name="nodeFilter">a node filter (should not be null)</param>
        /// <returns> an iterator</returns>
        public abstract NodeSequenceBase GetFollowingSiblings(NodeFilter nodeFilter);
        /// <summary>
        /// Returns an iterator over preceding nodes matching the specified nodefilter.
        /// </summary>
        /// <param name="nodeFilter">a node filter (should not be null)</param>
        /// <returns> an iterator</returns>
        public abstract NodeSequenceBase GetPreceding(NodeFilter nodeFilter);
        /// <summary>
        /// Returns an iterator over preceding-sibling nodes matching the specified nodefilter.
        /// </summary>
        /// <param name="nodeFilter">a node filter (should not be null)</param>
        /// <returns> an iterator</returns>
        public abstract NodeSequenceBase GetPrecedingSiblings(NodeFilter nodeFilter);
        
        /// <summary>
        /// Returns the position in the document (or just in the result tree
        /// inside that document).
        /// </summary>
        /// <returns> the doc position</returns>
		public abstract int DocPosition();

        /// <summary>
        /// Gets Ids with exact Id value.
        /// used by id() xquery function.
        /// </summary>
        /// <param name="id">an ID value</param>
        /// <param name="idref">if true, the Id comes from QName.Id</param>
        /// <returns>an array of matching nodes, already sorted by document order</returns>
		public abstract BasicNode[] GetIdMatchingNodes(string id, bool idref);

        public abstract void AddInScopeNamespacesTo(NamespaceContext nsContext);

        /// <summary>
        /// Adds all the namespaces of this element, AND its descendants to the NamespaceContext.
        /// </summary>
        /// <param name="nsContext">a namespace context</param>
        /// <returns>the number of 'new' namespaces found</returns>
		public abstract int AddNamespacesTo(NamespaceContext nsContext);
        /// <summary>
        /// Adds all the namespaces of this element, AND its descendants found in
        /// those nodes that are accessible in the path to the root (e.g. | /a/b[c].
        /// </summary>
        /// <param name="nsContext">a namespace context</param>
        /// <returns>the number of 'new' namespaces found</returns>
		public abstract int AddUsedNamespacesTo(NamespaceContext nsContext);

        /// <summary>
        /// Deep equality used in FLWOR
        /// </summary>
		public abstract bool DeepEquals(XQItem that, ComparisonContext ctxt);

        /// <summary>
        /// Exports the node as a "stream of events" -> start tags, etc.
        /// the returned stream is a pure XML stream and neither refers to nor belongs to
        /// the node from which it was created
        /// </summary>
        /// <returns>an XML stream of events</returns>
		public abstract Qizx.Api.XMLPullStream ExportNode();
        /// <summary>
        /// Gets parent of this node. Present
        /// if no filter is given.
        /// </summary>
        /// <returns>parent node if no filter is provided</returns>
		public abstract Qizx.Api.Node GetParent();
        public abstract string GetNamespacePrefix(string uri);
		public abstract bool DeepEquals(Qizx.Api.Node node, System.Globalization.CompareInfo collator);
        /// <summary>
        /// Compares this node with another one from the same document.
        /// </summary>
        /// <param name="other">the other node</param>
        /// <returns> &lt; 0 if this node is "before" (ie. starts before) the other node,
        /// 0 if they are identical &gt; 0 otherwise </returns>
		public abstract override int DocumentOrderCompareTo(Qizx.Api.Node other);
		public abstract Qizx.Api.Node GetAttributeNode(QName attrName);
		public abstract string GetNamespaceUri(string prefix);
        public abstract BasicNode GetBasicNode();
        public abstract int CompareTo(XQItem that, ComparisonContext ctxt, int flags);
        
        /// <summary> compares the string-value of this node and another node character by
        /// character.
        /// 
        /// </summary>
        /// <param name="that">
        /// </param>
        /// <param name="collator">a collator or null
        /// 
        /// </param>
        /// <returns>if result equals zero, then the two nodes have the same
        /// string-value.
        /// </returns>
		public virtual int StringValueCompareTo(Qizx.Api.Node that, System.Globalization.CompareInfo collator)
		{
			// With a collator the comparison is culture-aware; without one it is ordinal by UTF-16
			// code unit, so ordering can differ between the two.
			string s1 = StringValue;
			string s2 = that.StringValue;
		    return collator != null ? collator.Compare(s1.ToString(), s2.ToString()) : String.CompareOrdinal(s1, s2);
		}
		
		/// <seealso cref="Node.IsElement()">
		/// </seealso>
		public virtual bool IsElement
		{
			get { return NodeType == XdmNodeType.Element; }
		}
		
		/// <seealso cref="Node.GetNode()">
		/// </seealso>
		public virtual Qizx.Api.Node GetNode()
		{
			return this;
		}
		
		/// <summary> Copies this node to a receiver of XML events.
		/// 
		/// </summary>
		/// <param name="writer">receiver of an XML stream of events
		/// 
		/// </param>
		public virtual void Export(Qizx.Api.XMLPushStream writer)
		{
			writer.putNodeCopy(this, 0);
		}
		
		/// <summary> Gets the next sibling of this node.
		/// </summary>
		/// <returns> the next sibling node, or null if there is none
		/// </returns>
		public virtual Qizx.Api.Node GetNextSibling()
		{
			return NextSibling;
		}

        /// <summary> Gets the next node in document order.
        /// </summary>
        /// <returns> the next node following this node and its content
        /// </returns>
		public virtual BasicNode NodeNext()
		{
            // try with children:
			BasicNode child = GetFirstChild();
			// Pre-order traversal: the first child if any, otherwise the node following this whole
			// subtree.
			if (child != null)
				return child;
			return NodeAfter();
		}
		
        /// <summary> Gets the next node in document order, which is:
        /// - the first sibling node after this node if any,
        /// - otherwise the next sibling of the first ancestor which has one if any,
        /// - otherwise null.
        /// 
        /// Children are examined.
        /// </summary>
        /// <returns>next node or null.
        /// </returns>
        public virtual BasicNode NodeAfter()
        {
            // Climbs until some ancestor has a next sibling. GetParent must return a BasicNode or
            // null for this walk.
            BasicNode cnode = this;
            BasicNode sibling;
            // search first sibling:
            while ((sibling = cnode.NextSibling) == null)
            {
                // if none, look further for ancestors' siblings:
                BasicNode parent = (BasicNode)cnode.GetParent();
                // Reaching the root without a sibling means this subtree is last in document
                // order.
                if (parent == null)
                    return null;
                cnode = parent; // parent is in the same tree
            }
            return (sibling);
        }

        public virtual bool IsNode
        {
            get { return true; }
        }

        public virtual Qizx.Api.Node FirstChild
        {
            get
            {
                return GetFirstChild();
            }
        }
        public virtual Qizx.Api.Node NextNode
        {
            get
            {
                return NodeNext();
            }
        }

        public virtual Qizx.Api.Node FollowingNode
        {
            get
            {
                return NodeAfter();
            }
        }

        public const int ATOM_BITSET = 13;
        /// <summary>
        /// Element and attribute forms name the node. A DataModelException yields "Node(?)" instead
        /// of escaping.
        /// </summary>
        public override string ToString()
        {
            try
            {
                switch ( NodeType )
                {
                    case XdmNodeType.Element:
                        return "Element(" + NodeName + ")";
                    case XdmNodeType.Attribute:
                        return "Attr(" + NodeName + ")= " + StringValue;
                    case XdmNodeType.ProcessingInstruction:
                        return "PI(" + NodeName + ")= " + StringValue + ")";
                    default:
                        return NodeKind + "(" + StringValue + ")";
                }
            }
            catch ( DataModelException )
            {
                return "Node"+"(?)";
            }
        }

        public abstract Qizx.Api.Node[] GetAttributes();
        public abstract bool Contains(Qizx.Api.Node node);

		
		/// <summary>
		/// Keeps the error code and wraps the original exception as the inner exception.
		/// </summary>
		public static EvaluationException WrapDMException(DataModelException e)
		{
			return new EvaluationException(e.getErrorCode() , "data model error: " + e.Message, e);
		}
    }

}
