using System.Xml;

namespace System.Qizx.Xml
{
    /// <summary>Something that parses XML sources.</summary>
    public interface XmlSAXDocumentManager
    {
        void parse(XmlSource source);
    }

    /// <summary>
    /// Filter-like document reader: parse loads the source into a document and hands it to
    /// ContentHandler (if set). The parent is the upstream reader; subclasses decide how to use it.
    /// </summary>
    public class XmlSaxXMLFilter : XmlSAXDocumentManager
    {
        private XmlSAXDocumentManager parent;

        /// <summary>Receives each parsed document.</summary>
        public virtual Action<XmlDocument> ContentHandler { get; set; }

        public virtual XmlSAXDocumentManager getParent()
        {
            return parent;
        }

        public virtual void setParent(XmlSAXDocumentManager parent)
        {
            this.parent = parent;
        }

        public virtual void parse(XmlSource source)
        {
            deliver(source);
        }

        public virtual void parse(string systemId)
        {
            deliver(new XmlSource(systemId));
        }

        private void deliver(XmlSource source)
        {
            XmlDocument doc = new XmlDocument();
            using (XmlReader reader = source.CreateReader())
                doc.Load(reader);
            if (ContentHandler != null)
                ContentHandler(doc);
        }
    }
}
