/*
 * Attribute, namespace and comment nodes, all built on XdmText so the value sits in _strValue. An
 * attribute's name is an XdmName registered in its document, supplying the interned QName, prefix
 * and namespace; setting Prefix registers a new name. Namespace nodes store the prefix as a local
 * name in the empty namespace and the URI as value, and write themselves as xmlns declarations.
 */
using System.Xml;
using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>Attribute node; linked in its element's attribute list through _nextSibling.</summary>
    [Serializable]
    public class XdmAttribute : XdmText
    {
        /// <summary>xml:id</summary>
        public static readonly QName id = IQName.GetQName(Util.NamespaceContext.XML, "id");

        internal XdmName _name;

        internal XdmAttribute(XdmName name, string value, XdmDocument doc) : base(doc.DataModel, value)
        {
            _name = name;
        }

        public override string NodeKind { get { return "attribute"; } }
        public override XdmNodeType NodeType { get { return XdmNodeType.Attribute; } }
        public override QName NodeName { get { return _name.InternalQName; } }
        public override string LocalName { get { return _name.LocalName; } }
        public override string Name { get { return _name.Name; } }
        public override string NamespaceURI { get { return _name.NamespaceURI; } }
        public override string Prefix
        {
            get { return _name.Prefix; }
            // The document returns a name with the new prefix and the same local name and
            // namespace; the old XdmName is left as is, since cached names can be shared by other
            // nodes.
            set { _name = _name.OwnerDocument.AddXmlName(value, LocalName, NamespaceURI, null); }
        }

        public override string OuterXml
        {
            // & is escaped first so the entities added after it are not escaped again: a"b&c
            // becomes a&quot;b&amp;c.
            get { return Name + "=\"" + _strValue.Replace("&", "&amp;").Replace("<", "&lt;").Replace("\"", "&quot;") + "\""; }
        }

        public override void WriteTo(XmlWriter w)
        {
            w.WriteAttributeString(_name.Prefix, _name.LocalName, _name.NamespaceURI, _strValue);
        }
    }

    /// <summary>Namespace node: local name = prefix ("" for the default namespace), value = URI.</summary>
    [Serializable]
    public class XdmNSAttribute : XdmAttribute
    {
        public XdmNSAttribute(XdmDocument doc, string prefix, string uri)
            : base(doc.AddXmlName(string.Empty, prefix ?? string.Empty, string.Empty, null), uri, doc) { }

        public override string NodeKind { get { return "namespace"; } }
        public override XdmNodeType NodeType { get { return XdmNodeType.Namespace; } }
        public override string Name { get { return _name.LocalName.Length == 0 ? "xmlns" : "xmlns:" + _name.LocalName; } }

        /// <summary>Writes the declaration unless the writer already binds this prefix to this URI.</summary>
        public override void WriteTo(XmlWriter w)
        {
            string prefix = _name.LocalName;
            // No declaration is written when the writer already maps this URI to the same prefix.
            if (w.LookupPrefix(_strValue) == prefix)
                return;
            // An empty prefix writes a default declaration, xmlns="uri".
            if (prefix.Length == 0)
                w.WriteAttributeString("xmlns", Util.NamespaceContext.XMLNS, _strValue);
            else
                w.WriteAttributeString("xmlns", prefix, Util.NamespaceContext.XMLNS, _strValue);
        }
    }

    /// <summary>Comment node.</summary>
    [Serializable]
    public class XdmComment : XdmText
    {
        internal XdmComment(CoreDataModel model, string value) : base(model, value) { }

        public override string NodeKind { get { return "comment"; } }
        public override XdmNodeType NodeType { get { return XdmNodeType.Comment; } }
        public override string LocalName { get { return "#comment"; } }
        public override string Name { get { return "#comment"; } }
        public override string OuterXml { get { return "<!--" + _strValue + "-->"; } }

        public override void WriteTo(XmlWriter w)
        {
            w.WriteComment(_strValue);
        }
    }
}
