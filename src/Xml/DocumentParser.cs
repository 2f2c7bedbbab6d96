/*
 * Builds a FONIDocument named by the source's system id and fills it from a reader that is
 * disposed once loading ends.
 */
using System.Xml;
using System.Qizx.Xdm;

namespace System.Qizx.Xml
{
    /// <summary>Parses an XmlSource into a FONIDocument.</summary>
    public class DocumentParser
    {
        public virtual object parseDocument(XmlSource source)
        {
            FONIDocument doc = new FONIDocument(source.SystemId);
            using (XmlReader reader = source.CreateReader())
                doc.Load(reader);
            return doc;
        }
    }
}
