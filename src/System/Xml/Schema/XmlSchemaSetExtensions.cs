/*
 * Looks up XML Schema element declarations and datatypes in an XmlSchemaSet for both System.Xml
 * nodes and Qizx nodes. GetSchemaElement first tries a global declaration. Failing that, it pushes
 * the node and its ancestors onto a stack until an ancestor matches a global declaration, then
 * walks down through complex types, particles and groups, popping one entry per matched child
 * declaration. The GetAttributeDataType overloads use global attribute declarations for namespaced
 * attributes and the owner element's type for unqualified ones. GlobalTypes, GlobalElements and
 * the schema element tables only hold entries once the set is compiled.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Qizx.Api;
using System.Qizx.Xdm;
using QName = System.Qizx.Api.QName;

namespace System.Xml.Schema
{
	public static class XmlSchemaSetExtensions
	{
		/// <summary>
		/// Tries the named type first. If that gives nothing and the compiled ElementSchemaType has
		/// a named base type, the result for that base name is returned as is. Only otherwise is
		/// the Datatype of the inline SchemaType used. A null set or declaration gives null.
		/// </summary>
		public static XmlSchemaDatatype GetDataType ( this XmlSchemaSet schemas, 
			XmlSchemaElement schemaElement )
		{
			if ( schemas == null || schemaElement == null )
				return null;

			XmlSchemaObject xobject;
			XmlSchemaSimpleType simpleType;
			XmlSchemaComplexType complexType;
			XmlSchemaSimpleContent simpleContent;
			XmlSchemaSimpleContentExtension simpleContentExtension;

			if ( schemaElement.SchemaTypeName != null && !schemaElement.SchemaTypeName.IsEmpty )
			{
				// A name in the XSD namespace is treated as built-in and never looked up in
				// GlobalTypes; if it is not a built-in simple type, null is returned at once.
				if ( schemaElement.SchemaTypeName.Namespace == XmlSchema.Namespace )
				{
					simpleType = XmlSchemaType.GetBuiltInSimpleType ( schemaElement.SchemaTypeName );
					return simpleType == null ? null : simpleType.Datatype;
				}
				else
				{
					// Null when the named type is absent or the set is not compiled; then neither
					// cast below matches and control reaches the ElementSchemaType fallback.
					xobject = schemas.GlobalTypes[schemaElement.SchemaTypeName];

					simpleType = xobject as XmlSchemaSimpleType;
					if ( simpleType != null )
					{
						// A simple type without a Datatype falls through to the fallback steps
						// rather than returning null here.
						if ( simpleType.Datatype != null )
							return simpleType.Datatype;
					}
					else
					{
						complexType = xobject as XmlSchemaComplexType;
						if ( complexType != null )
						{
							// Only a complex type with simple content that extends a base yields a
							// datatype, found by recursing on BaseTypeName; restrictions and
							// complex content fall through.
							simpleContent = complexType.ContentModel as XmlSchemaSimpleContent;
							if ( simpleContent != null )
							{
								simpleContentExtension = simpleContent.Content as XmlSchemaSimpleContentExtension;
								if ( simpleContentExtension != null )
								{
									return GetDataType ( schemas, simpleContentExtension.BaseTypeName );
								}
							}
						}
					}
				}
			}

			// Reached when the element has no type name or the named lookup gave nothing;
			// ElementSchemaType is the compiled type, so this step needs a compiled set.
			XmlSchemaType elementSchemaType = schemaElement.ElementSchemaType;

			if ( elementSchemaType != null &&
				elementSchemaType.BaseXmlSchemaType != null &&
				elementSchemaType.BaseXmlSchemaType.QualifiedName != null )
			{
				// Whatever the base type's name resolves to is returned, null included; the inline
				// SchemaType below is only consulted when there is no base type with a name.
				return GetDataType ( schemas, elementSchemaType.BaseXmlSchemaType.QualifiedName );
			}
			else
			{
				XmlSchemaType stype = schemaElement.SchemaType;
				if ( stype != null )
				{
					if ( stype.Datatype != null )
						return stype.Datatype;
				}
				return null;
			}
		}


		/// <summary>
		/// Scans the attribute declarations inside a type for the first one whose qualified name
		/// equals attributeName and whose named type resolves to a simple type with a Datatype. The
		/// places searched, in order, are the complex content extension (or else the restriction),
		/// then the simple content extension, then the type's own Attributes. Attributes with an
		/// inline type are skipped. A non-complex type or no match gives the default pair.
		/// </summary>
		public static KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> GetAttributeDataType ( this XmlSchemaSet schemaSet,
					XmlSchemaType schemaType, XmlQualifiedName attributeName )
		{
			XmlSchemaComplexType schemaComplexType = schemaType as XmlSchemaComplexType;

			if ( schemaComplexType != null )
			{
				XmlSchemaComplexContent schemaComplexContent = schemaComplexType.ContentModel as XmlSchemaComplexContent;
				if ( schemaComplexContent != null )
				{
					XmlSchemaComplexContentExtension complexContentExtension = schemaComplexContent.Content as XmlSchemaComplexContentExtension;
					if ( complexContentExtension != null )
					{
						foreach ( XmlSchemaObject item in complexContentExtension.Attributes )
						{
							XmlSchemaAttribute xattr = item as XmlSchemaAttribute;
							if ( xattr != null )
							{
								if ( xattr.QualifiedName.Equals ( attributeName ) )
								{
									if ( xattr.SchemaTypeName != null && !xattr.SchemaTypeName.IsEmpty )
									{
										// Type resolution used in every branch:
										// GetBuiltInSimpleType gives null for non-built-in names,
										// and only then is GlobalTypes consulted and cast to a
										// simple type.
										XmlSchemaSimpleType simpleType = XmlSchemaType.GetBuiltInSimpleType ( xattr.SchemaTypeName );
										if ( simpleType == null )
										{
											simpleType = schemaSet.GlobalTypes[xattr.SchemaTypeName] as XmlSchemaSimpleType;
										}

										// A name match whose type does not resolve is not
										// returned; the loop and the later places keep searching
										// for another declaration with that name.
										if ( simpleType != null && simpleType.Datatype != null )
											return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> ( xattr, simpleType.Datatype );
									}
								}
							}
						}
					}
					else
					{
						XmlSchemaComplexContentRestriction complexContentRestriction = schemaComplexContent.Content as XmlSchemaComplexContentRestriction;
						if ( complexContentRestriction != null )
						{
							foreach ( XmlSchemaObject item in complexContentRestriction.Attributes )
							{
								XmlSchemaAttribute xattr = item as XmlSchemaAttribute;
								if ( xattr != null )
								{
									if ( xattr.QualifiedName.Equals ( attributeName ) )
									{
										if ( xattr.SchemaTypeName != null && !xattr.SchemaTypeName.IsEmpty )
										{
											XmlSchemaSimpleType simpleType = XmlSchemaType.GetBuiltInSimpleType ( xattr.SchemaTypeName );
											if ( simpleType == null )
											{
												simpleType = schemaSet.GlobalTypes[xattr.SchemaTypeName] as XmlSchemaSimpleType;
											}

											if ( simpleType != null && simpleType.Datatype != null )
												return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> ( xattr, simpleType.Datatype );
										}
									}
								}

							}
						}
					}
				}

				// Checked even after a complex content branch found nothing, but a type has a
				// single ContentModel, so at most one of the two casts succeeds.
				XmlSchemaSimpleContent schemaSimpleContent = schemaComplexType.ContentModel as XmlSchemaSimpleContent;
				if ( schemaSimpleContent != null )
				{
					XmlSchemaSimpleContentExtension simpleContentExtension = schemaSimpleContent.Content as XmlSchemaSimpleContentExtension;

					if ( simpleContentExtension != null )
					{
						foreach ( XmlSchemaObject item in simpleContentExtension.Attributes )
						{
							XmlSchemaAttribute xattr = item as XmlSchemaAttribute;
							if ( xattr != null )
							{
								if ( xattr.QualifiedName.Equals ( attributeName ) )
								{
									if ( xattr.SchemaTypeName != null && !xattr.SchemaTypeName.IsEmpty )
									{
										XmlSchemaSimpleType simpleType = XmlSchemaType.GetBuiltInSimpleType ( xattr.SchemaTypeName );
										if ( simpleType == null )
										{
											simpleType = schemaSet.GlobalTypes[xattr.SchemaTypeName] as XmlSchemaSimpleType;
										}

										if ( simpleType != null && simpleType.Datatype != null )
											return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> ( xattr, simpleType.Datatype );
									}
								}
							}

						}
					}

				}

				// Attributes declared directly on the complex type are searched last.
				foreach ( XmlSchemaObject item in schemaComplexType.Attributes )
				{
					XmlSchemaAttribute xattr = item as XmlSchemaAttribute;
					if ( xattr != null && xattr.QualifiedName.Equals ( attributeName ) )
					{
						if ( xattr.SchemaTypeName != null && !xattr.SchemaTypeName.IsEmpty )
						{
							XmlSchemaSimpleType simpleType = XmlSchemaType.GetBuiltInSimpleType ( xattr.SchemaTypeName );
							if ( simpleType == null )
							{
								simpleType = schemaSet.GlobalTypes[xattr.SchemaTypeName] as XmlSchemaSimpleType;
							}

							if ( simpleType != null && simpleType.Datatype != null )
								return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> ( xattr, simpleType.Datatype );
						}

					}
				}

			}

			// Returned when nothing matches: both Key and Value are null.
			return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype>(  );
		}


		/// <summary>
		/// A namespaced attribute can only match global attribute declarations of its namespace. An
		/// unqualified attribute is resolved through its owner element's declaration and that
		/// declaration's compiled ElementSchemaType.
		/// </summary>
		public static KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> GetAttributeDataType ( this XmlSchemaSet schemaSet, 
					XmlNode attribute )
		{
			XmlQualifiedName attributeName = new XmlQualifiedName ( attribute.LocalName, attribute.NamespaceURI );

			if ( !string.IsNullOrEmpty ( attribute.NamespaceURI ) )
			{
				// Schemas(ns) yields each schema in the set whose target namespace is ns; the
				// first table entry with a type name decides the result.
				ICollection schemas = schemaSet.Schemas ( attribute.NamespaceURI );
				foreach (XmlSchema schema in schemas)
				{
					XmlSchemaAttribute xattr = schema.Attributes[attributeName] as XmlSchemaAttribute;

					if ( xattr != null )
					{
						if ( xattr.SchemaTypeName != null && !xattr.SchemaTypeName.IsEmpty )
						{
							XmlSchemaSimpleType simpleType = XmlSchemaType.GetBuiltInSimpleType ( xattr.SchemaTypeName );
							if ( simpleType == null )
							{
								simpleType = schemaSet.GlobalTypes[xattr.SchemaTypeName] as XmlSchemaSimpleType;
							}
							if ( simpleType.Datatype != null )
							{
								return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> ( xattr, simpleType.Datatype );
							}
							// Reached when the first typed declaration found has no Datatype; the
							// search ends there instead of trying later schemas of the namespace.
							break;
						}
					}
				}
			}
			else
			{
				XmlAttribute xmlAttribute = attribute as XmlAttribute;
				// XmlAttribute.ParentNode is always null, so the owning element of an attribute
				// comes from OwnerElement; other node kinds use ParentNode.
				XmlNode ownerNode = xmlAttribute != null ? xmlAttribute.OwnerElement : attribute.ParentNode;
				XmlSchemaElement schemaElement = GetSchemaElement ( schemaSet, ownerNode );
				if ( schemaElement != null )
				{
					if ( schemaElement.ElementSchemaType != null )
					{
						// The owner's compiled type is scanned with the attribute's qualified
						// name, whose namespace is empty on this branch.
						return GetAttributeDataType ( schemaSet, schemaElement.ElementSchemaType, attributeName );
					}
				}
			}

			return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype >();
		}


		/// <summary>
		/// Follows the same steps as the XmlNode overload for a Qizx node, using its NodeName
		/// directly as the table key and its ParentNode as the owner.
		/// </summary>
		public static KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> GetAttributeDataType ( this XmlSchemaSet schemaSet,
					Qizx.Xdm.BasicNode attribute )
		{
			if ( !string.IsNullOrEmpty ( attribute.NamespaceURI ) )
			{
				ICollection schemas = schemaSet.Schemas( attribute.NamespaceURI );
				foreach (XmlSchema schema in schemas)
				{
					XmlSchemaAttribute xattr = schema.Attributes[attribute.NodeName] as XmlSchemaAttribute;

					if ( xattr != null )
					{
						if ( xattr.SchemaTypeName != null && !xattr.SchemaTypeName.IsEmpty)
						{
							XmlSchemaSimpleType simpleType = XmlSchemaType.GetBuiltInSimpleType ( xattr.SchemaTypeName );
							if ( simpleType == null )
							{
								simpleType = schemaSet.GlobalTypes[xattr.SchemaTypeName] as XmlSchemaSimpleType;
							}

							if ( simpleType.Datatype != null )
							{
								return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> ( xattr, simpleType.Datatype );
							}
							break;
						}
					}
				}
			}
			else
			{
				XmlSchemaElement schemaElement = GetSchemaElement ( schemaSet, attribute.ParentNode );
				if ( schemaElement != null )
				{
					if ( schemaElement.ElementSchemaType != null )
					{
						return GetAttributeDataType ( schemaSet, schemaElement.ElementSchemaType, attribute.NodeName );
					}
				}
			}

			return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype>();
		}


		/// <summary>
		/// Returns only the datatype of a declaration's named type, resolved as a built-in type
		/// first and then through GlobalTypes; a null declaration or one with no type name gives
		/// null.
		/// </summary>
		public static XmlSchemaDatatype GetAttributeDataType ( this XmlSchemaSet schemaSet,
					XmlSchemaAttribute schemaAttribute )
		{
			if ( schemaAttribute != null )
			{
				if ( schemaAttribute.SchemaTypeName != null && !schemaAttribute.SchemaTypeName.IsEmpty )
				{
					XmlSchemaSimpleType simpleType = XmlSchemaType.GetBuiltInSimpleType ( schemaAttribute.SchemaTypeName );
					if ( simpleType == null )
					{
						simpleType = schemaSet.GlobalTypes[schemaAttribute.SchemaTypeName] as XmlSchemaSimpleType;
					}
					if ( simpleType.Datatype != null )
					{
						return simpleType.Datatype;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same steps as the XmlNode overload, taking the owner element from OwnerElement directly.
		/// </summary>
		public static KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> GetAttributeDataType
						( this XmlSchemaSet schemaSet,
					XmlAttribute attribute )
		{
			XmlQualifiedName attributeName = new XmlQualifiedName ( attribute.LocalName, attribute.NamespaceURI );

			if ( !string.IsNullOrEmpty ( attribute.NamespaceURI ) )
			{
				ICollection schemas = schemaSet.Schemas(attribute.NamespaceURI);
				foreach (XmlSchema schema in schemas)
				{
					XmlSchemaAttribute xattr = schema.Attributes[attributeName] as XmlSchemaAttribute;

					if ( xattr != null )
					{
						if ( xattr.SchemaTypeName != null && !xattr.SchemaTypeName.IsEmpty )
						{
							XmlSchemaSimpleType simpleType = XmlSchemaType.GetBuiltInSimpleType(xattr.SchemaTypeName);
							if ( simpleType == null )
							{
								simpleType = schemaSet.GlobalTypes[xattr.SchemaTypeName] as XmlSchemaSimpleType;
							}
							if ( simpleType.Datatype != null )
							{
								return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype> ( xattr, simpleType.Datatype );
							}
							break;
						}
					}
				}
			}
			else
			{
				XmlSchemaElement schemaElement = GetSchemaElement ( schemaSet, attribute.OwnerElement );
				if ( schemaElement != null )
				{
					if ( schemaElement.ElementSchemaType != null )
					{
						return GetAttributeDataType ( schemaSet, schemaElement.ElementSchemaType, attributeName );
					}
				}
			}

			return new KeyValuePair<XmlSchemaAttribute, XmlSchemaDatatype >();
		}


		/// <summary>
		/// Finds the declaration for a Qizx node. It first looks among the global element
		/// declarations of the node's namespace and returns the first schema's entry. Otherwise,
		/// unless the parent is missing or is the document node, it starts the ancestor walk with
		/// the node alone on the stack. A root element with no global declaration yields null.
		/// </summary>
		public static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet, Node element )
		{
			// Suche Element zu Namespace
			// ggf. Suche Element mit rekursive 
			ICollection schemas = schemaSet.Schemas( element.NamespaceURI );
			foreach (XmlSchema schema in schemas)
			{
				XmlSchemaObject xobject = schema.Elements[element.NodeName];
				if ( xobject != null )
				{
					return xobject as XmlSchemaElement;
				}
			}

			// Parent-Element holen
			if ( element.ParentNode != null && element.ParentNode.NodeType != XdmNodeType.Document )
			{
				// After each push, the top of the stack is the child of the ancestor about to be
				// tested, so the later descent can match downward by popping.
				Stack<Node> nodeAxis = new Stack<Node>();
				nodeAxis.Push( element );
				return GetSchemaElement ( schemaSet, element.ParentNode, nodeAxis );
			}
			return null;
		}

		/// <summary>
		/// Same as the Qizx overload for System.Xml nodes, building the lookup key from LocalName
		/// and NamespaceURI.
		/// </summary>
		public static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet, XmlNode element )
		{
			XmlQualifiedName elementName = new XmlQualifiedName ( element.LocalName, element.NamespaceURI );

			// Suche Element zu Namespace
			// ggf. Suche Element mit rekursive 
			ICollection schemas = schemaSet.Schemas(element.NamespaceURI);
			foreach (XmlSchema schema in schemas)
			{
				XmlSchemaObject xobject = schema.Elements[elementName];
				if ( xobject != null )
				{
					return xobject as XmlSchemaElement;
				}
			}

			// Parent-Element holen
			if ( element.ParentNode != null && element.ParentNode.NodeType != XmlNodeType.Document )
			{
				Stack<XmlNode> nodeAxis = new Stack<XmlNode> ( );
				nodeAxis.Push( element );
				return GetSchemaElement ( schemaSet, element.ParentNode, nodeAxis );
			}
			return null;
		}

		/// <summary>
		/// Climbs one ancestor per call. If parent has a global declaration, the descent starts
		/// from it with the stack; otherwise parent is pushed and its own parent is tried. Example:
		/// for &lt;a&gt;&lt;b&gt;&lt;c/&gt;&lt;/b&gt;&lt;/a&gt; where only a is global, c and then
		/// b are pushed and a matches; the descent then pops b and c and returns c's declaration.
		/// </summary>
		private static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet, XmlNode parent, Stack<XmlNode> nodeAxis )
		{
			ICollection schemas = schemaSet.Schemas(parent.NamespaceURI);
			XmlQualifiedName parentName = new XmlQualifiedName ( parent.LocalName, parent.NamespaceURI );
			foreach (XmlSchema schema in schemas)
			{
				XmlSchemaObject xobject = schema.Elements[parentName];
				if ( xobject != null )
				{
					XmlSchemaElement schemaElement = xobject as XmlSchemaElement;
					if ( schemaElement != null )
					{
						return GetSchemaElement( schemaSet, schemaElement, nodeAxis );
					}
					return null;
				}
			}

			// recursive Parent-Element holen
			if ( parent.ParentNode != null && parent.ParentNode.NodeType != XmlNodeType.Document )
			{
				// The climb stops below the document node, so a root element that matches no
				// global declaration ends it with null.
				nodeAxis.Push( parent );
				return GetSchemaElement( schemaSet, parent.ParentNode, nodeAxis );
			}

			return null;
		}

		/// <summary>
		/// Qizx counterpart of the climb above, keyed by NodeName.
		/// </summary>
		private static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet, Node parent, Stack<Node> nodeAxis )
		{
			ICollection schemas = schemaSet.Schemas(parent.NamespaceURI);
			foreach (XmlSchema schema in schemas)
			{
				XmlSchemaObject xobject = schema.Elements[parent.NodeName];
				if ( xobject != null )
				{
					XmlSchemaElement schemaElement = xobject as XmlSchemaElement;
					if ( schemaElement != null )
					{
						return GetSchemaElement( schemaSet, schemaElement, nodeAxis );
					}
					return null;
				}
			}

			// recursive Parent-Element holen
			if ( parent.ParentNode != null && parent.ParentNode.NodeType != XdmNodeType.Document )
			{
				nodeAxis.Push( parent );
				return GetSchemaElement( schemaSet, parent.ParentNode, nodeAxis );
			}

			return null;
		}

		/// <summary>
		/// Gets the schema element.
		/// </summary>
		/// <param name="schemaSet">The schema set.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="nodeAxis">The node axis.</param>
		/// <returns></returns>
		internal static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet,
					XmlSchemaElement parent, Stack<Node> nodeAxis )
		{
			// A reference declaration is replaced by the global declaration it names before
			// anything else, so that declaration is what an empty stack returns.
			if ( parent.RefName != null && !parent.RefName.IsEmpty )
			{
				XmlSchemaElement refElement = schemaSet.GlobalElements[parent.RefName] as XmlSchemaElement;
				if ( refElement != null )
				{
					return GetSchemaElement( schemaSet, refElement, nodeAxis );
				}
			}

			// An empty stack means every node on the path has been matched, so this declaration
			// belongs to the node that was originally asked for.
			if ( nodeAxis.Count == 0 )
				return parent;

			// Search in SchemaType
			XmlSchemaComplexType complexType = parent.SchemaType as XmlSchemaComplexType;
			// An inline complex type is searched first; a named global complex type is used only
			// when there is none. Simple types cannot hold child elements, so they end in null.
			if ( complexType != null )
			{
				return GetSchemaElement ( schemaSet, complexType, nodeAxis );
			}
			else
			{
				if ( parent.SchemaTypeName != null && !parent.SchemaTypeName.IsEmpty )
				{
					XmlSchemaObject xobject = schemaSet.GlobalTypes[parent.SchemaTypeName];
					if ( xobject != null )
					{
						complexType = xobject as XmlSchemaComplexType;
						if ( complexType != null )
						{
							return GetSchemaElement ( schemaSet, complexType, nodeAxis );
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the schema element.
		/// </summary>
		/// <param name="schemaSet">The schema set.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="nodeAxis">The node axis.</param>
		/// <returns></returns>
		internal static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet, XmlSchemaElement parent, Stack<XmlNode> nodeAxis )
		{
			// System.Xml twin of the method above, with the same reference resolution and descent.
			if ( parent.RefName != null && !parent.RefName.IsEmpty )
			{
				XmlSchemaElement refElement = schemaSet.GlobalElements[parent.RefName] as XmlSchemaElement;
				if ( refElement != null )
				{
					return GetSchemaElement( schemaSet, refElement, nodeAxis );
				}
			}

			if ( nodeAxis.Count == 0 )
				return parent;

			// Search in SchemaType
			XmlSchemaComplexType complexType = parent.SchemaType as XmlSchemaComplexType;
			if ( complexType != null )
			{
				return GetSchemaElement ( schemaSet, complexType, nodeAxis );
			}
			else
			{
				if ( parent.SchemaTypeName != null && !parent.SchemaTypeName.IsEmpty )
				{
					XmlSchemaObject xobject = schemaSet.GlobalTypes[parent.SchemaTypeName];
					if ( xobject != null )
					{
						complexType = xobject as XmlSchemaComplexType;
						if ( complexType != null )
						{
							return GetSchemaElement ( schemaSet, complexType, nodeAxis );
						}
					}
				}
			}


			return null;
		}

		// Node = Node( ComplexType ) und XmlNode = XmlNode( IXmlSchemaInfo )
		internal static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet, 
			XmlSchemaComplexType parent, Stack<Node> nodeAxis )
		{
			// A type is never itself the answer, so an empty stack gives null here.
			if ( nodeAxis.Count == 0 )
				return null;

			// When the type derives by complex content with its own particle, only that particle
			// is searched and ContentTypeParticle is not tried. Otherwise the compiled
			// ContentTypeParticle is preferred over the declared Particle.
			XmlSchemaComplexContent content = parent.ContentModel as XmlSchemaComplexContent;
			if ( content != null )
			{
				XmlSchemaComplexContentRestriction cr = content.Content as XmlSchemaComplexContentRestriction;
				if ( cr != null )
				{
					if ( cr.Particle != null )
					{
						return GetSchemaElement ( schemaSet, cr.Particle, nodeAxis );
					}
				}
				else
				{
					XmlSchemaComplexContentExtension ce = content.Content as XmlSchemaComplexContentExtension;
					if ( ce != null )
					{
						if ( ce.Particle != null )
						{
							return GetSchemaElement ( schemaSet, ce.Particle, nodeAxis );
						}
					}
				}
			}


			if ( parent.ContentTypeParticle != null )
			{
				return GetSchemaElement ( schemaSet, parent.ContentTypeParticle, nodeAxis );
			}
			else if ( parent.Particle != null )
			{
				return GetSchemaElement ( schemaSet, parent.Particle, nodeAxis );
			}

			return null;
		}

		// Node = Node( ComplexType ) und XmlNode = XmlNode( IXmlSchemaInfo )
		internal static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet,
					XmlSchemaComplexType parent, Stack<XmlNode> nodeAxis )
		{
			// System.Xml twin of the method above.
			if ( nodeAxis.Count == 0 )
				return null;

			XmlSchemaComplexContent content = parent.ContentModel as XmlSchemaComplexContent;
			if ( content != null )
			{
				XmlSchemaComplexContentRestriction cr = content.Content as XmlSchemaComplexContentRestriction;
				if ( cr != null )
				{
					if ( cr.Particle != null )
					{
						return GetSchemaElement ( schemaSet, cr.Particle, nodeAxis );
					}
				}
				else
				{
					XmlSchemaComplexContentExtension ce = content.Content as XmlSchemaComplexContentExtension;
					if ( ce != null )
					{
						if ( ce.Particle != null )
						{
							return GetSchemaElement ( schemaSet, ce.Particle, nodeAxis );
						}
					}
				}
			}


			if ( parent.ContentTypeParticle != null )
			{
				return GetSchemaElement ( schemaSet, parent.ContentTypeParticle, nodeAxis );
			}
			else if ( parent.Particle != null )
			{
				return GetSchemaElement ( schemaSet, parent.Particle, nodeAxis );
			}

			return null;
		}

		/// <summary>
		/// Matches the node on top of the stack against one particle. A group (sequence, choice or
		/// all) searches its items. A group reference is resolved by name in the schemas of its
		/// namespace. An element particle with the same qualified name pops the node and continues
		/// from that declaration. The top is read with Peek and removed only on a match.
		/// </summary>
		internal static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet, 
					XmlSchemaParticle parent, Stack<Node> nodeAxis )
		{
			if ( nodeAxis.Count == 0 )
				return null;

			Node node = nodeAxis.Peek();
			QName nodeName = node.NodeName;

			// Delegates to the group overload, which handles element items, nested groups and
			// group references itself.
			XmlSchemaGroupBase gbase = parent as XmlSchemaGroupBase;
			if ( gbase != null )
			{
				XmlSchemaElement ele = GetSchemaElement ( schemaSet, gbase, nodeAxis );
				if ( ele != null )
					return ele;
			}

			XmlSchemaGroupRef groupRef = parent as XmlSchemaGroupRef;
			if ( groupRef != null )
			{
				// Groups are looked up per schema rather than through the set, so each schema of
				// the reference's namespace is tried until one yields a match.
				ICollection schemas = schemaSet.Schemas( groupRef.RefName.Namespace );
				foreach ( XmlSchema schema in schemas )
				{
					XmlSchemaGroup schemaGroup = schema.Groups[groupRef.RefName] as XmlSchemaGroup;
					if ( schemaGroup != null )
					{
						XmlSchemaElement se = GetSchemaElement ( schemaSet, schemaGroup.Particle, nodeAxis );
						if ( se != null )
							return se;
					}
				}
			}

			XmlSchemaElement ele2 = parent as XmlSchemaElement;
			if ( ele2 != null )
			{
				if ( ele2.QualifiedName.Equals( nodeName ) )
				{
					// The node is popped before descending, so the child declaration is compared
					// with the next node down the path.
					nodeAxis.Pop();
					return GetSchemaElement ( schemaSet, ele2, nodeAxis );
				}
			}


			return null;

		}
		// Node = Node( Particle ) und XmlNode = XmlNode( IXmlSchemaInfo )
		internal static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet, 
					XmlSchemaParticle parent, Stack<XmlNode> nodeAxis )
		{
			// System.Xml twin; unlike the Qizx version, it walks group items itself and passes
			// each particle back to this method.
			if ( nodeAxis.Count == 0 )
				return null;

			XmlNode node = nodeAxis.Peek();
			XmlQualifiedName nodeName = new XmlQualifiedName ( node.LocalName, node.NamespaceURI);

			XmlSchemaGroupBase gbase = parent as XmlSchemaGroupBase;
			if ( gbase != null )
			{
				foreach ( XmlSchemaObject item in gbase.Items )
				{
					XmlSchemaParticle itemParticle = item as XmlSchemaParticle;
					if ( itemParticle == null )
						continue;

					XmlSchemaElement ele = GetSchemaElement ( schemaSet, itemParticle, nodeAxis );
					if ( ele != null )
						return ele;
				}
			}

			XmlSchemaGroupRef groupRef = parent as XmlSchemaGroupRef;
			if ( groupRef != null )
			{
				ICollection schemas = schemaSet.Schemas(groupRef.RefName.Namespace);
				foreach (XmlSchema schema in schemas)
				{
					XmlSchemaGroup schemaGroup = schema.Groups[groupRef.RefName] as XmlSchemaGroup;
					if ( schemaGroup != null )
					{
						XmlSchemaElement se = GetSchemaElement ( schemaSet, schemaGroup.Particle, nodeAxis );
						if ( se != null )
							return se;
					}
				}
			}

			XmlSchemaElement ele2 = parent as XmlSchemaElement;
			if ( ele2 != null )
			{
				if ( ele2.QualifiedName.Equals ( nodeName ) )
				{
					nodeAxis.Pop();
					return GetSchemaElement ( schemaSet, ele2, nodeAxis );
				}
			}


			return null;

		}

		/// <summary>
		/// Scans a group's items in order and returns the first hit. An element item is compared by
		/// name and popped on a match, a nested group is searched recursively, and a group
		/// reference is resolved in the schemas of its namespace. Other items, such as wildcards,
		/// are passed over.
		/// </summary>
		internal static XmlSchemaElement GetSchemaElement ( this XmlSchemaSet schemaSet, 
					XmlSchemaGroupBase gbase, Stack<Node> nodeAxis )
		{
			if ( nodeAxis.Count == 0 )
				return null;

			Node node = nodeAxis.Peek();
			QName nodeName = node.NodeName;

			foreach ( XmlSchemaObject item in gbase.Items )
			{
				XmlSchemaElement ele = item as XmlSchemaElement;
				if ( ele != null )
				{
					// Example: with b on top of the stack and a sequence of c then b, c is passed
					// over, b matches and is popped, and the search continues inside b's
					// declaration.
					if ( ele.QualifiedName.Equals( nodeName ) )
					{
						nodeAxis.Pop();
						return GetSchemaElement ( schemaSet, ele, nodeAxis );
					}
				}
				else
				{
					XmlSchemaGroupBase gbase2 = item as XmlSchemaGroupBase;
					if ( gbase2 != null )
					{
						XmlSchemaElement gbaseEle = GetSchemaElement ( schemaSet, gbase2, nodeAxis );
						if ( gbaseEle != null )
							return gbaseEle;
					}
					else
					{
						XmlSchemaGroupRef groupRef = item as XmlSchemaGroupRef;
						if ( groupRef != null )
						{
							ICollection schemas = schemaSet.Schemas(groupRef.RefName.Namespace);
							foreach (XmlSchema schema in schemas)
							{
								XmlSchemaGroup schemaGroup = schema.Groups[groupRef.RefName] as XmlSchemaGroup;
								if ( schemaGroup != null )
								{
									XmlSchemaElement ele2 = GetSchemaElement ( schemaSet, schemaGroup.Particle, nodeAxis );
									if ( ele2 != null )
										return ele2;
								}
							}
						}
					}
				}
			}

			return null;
		}

        /// <summary>
        /// Resolves a type name to a datatype. Built-in XSD names go through GetBuiltInSimpleType.
        /// Other names go through GlobalTypes, either as a simple type or as a complex type with a
        /// simple content extension, which recurses on its base name. For example, a global complex
        /// type extending xs:decimal yields the decimal datatype after one recursion; anything else
        /// gives null.
        /// </summary>
        public static XmlSchemaDatatype GetDataType(this XmlSchemaSet schemas, XmlQualifiedName typeName) {
            if (typeName.Namespace == XmlSchema.Namespace) {
                XmlSchemaSimpleType simpleType = XmlSchemaType.GetBuiltInSimpleType(typeName);

                return simpleType == null ? null : simpleType.Datatype;
            }

            XmlSchemaObject xobject = schemas.GlobalTypes[typeName];
            XmlSchemaSimpleType simpleType2 = xobject as XmlSchemaSimpleType;
            if (simpleType2 != null && simpleType2.Datatype != null) {
                return simpleType2.Datatype;
            }

            XmlSchemaComplexType complexType = xobject as XmlSchemaComplexType;
            if (complexType != null) {
                XmlSchemaSimpleContent simpleContent = complexType.ContentModel as XmlSchemaSimpleContent;
                if (simpleContent != null) {
                    XmlSchemaSimpleContentExtension simpleContentExtension = simpleContent.Content as XmlSchemaSimpleContentExtension;
                    if (simpleContentExtension != null) {
                        return GetDataType(schemas, simpleContentExtension.BaseTypeName);
                    }
                }
            }

            return null;
        }


	}
}
