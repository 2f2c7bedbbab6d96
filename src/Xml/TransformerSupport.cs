/*
 * Compiles a stylesheet once in Load and applies it in DoTransform, writing to a caller-owned
 * stream with the stylesheet's own output settings.
 */
using System.Xml;
using System.Xml.Xsl;

namespace System.Qizx.Xml
{
    /// <summary>XSLT wrapper over XslCompiledTransform.</summary>
    public class TransformerSupport
    {
        private readonly XslCompiledTransform xslt = new XslCompiledTransform();

        public virtual void Load(BasicSource xsl)
        {
            using (XmlReader reader = xsl.CreateReader())
                xslt.Load(reader);
        }

        /// <summary>Transforms the source document into the result stream (left open).</summary>
        public virtual void DoTransform(SaxSource source, GenericResult result)
        {
            XmlWriterSettings settings = xslt.OutputSettings.Clone();
            // Keeps the result stream open after the writer is disposed, so the caller can rewind
            // and read it; Clone gives an editable copy of the compiled settings.
            settings.CloseOutput = false;
            using (XmlReader reader = source.Source.CreateReader())
            using (XmlWriter writer = XmlWriter.Create(result.Output, settings))
                xslt.Transform(reader, writer);
        }
    }
}
