using System.IO;
using System.Xml;

namespace System.Qizx.Xml
{
    /// <summary>An XML input: a byte stream or a system id (file path or URI).</summary>
    public class XmlSource
    {
        public XmlSource(Stream stream)
        {
            ByteStream = stream;
        }

        public XmlSource(string systemId)
        {
            SystemId = systemId;
        }

        public Stream ByteStream { get; }
        public string SystemId { get; }

        /// <summary>Opens a reader on the stream (rewound to 0 when seekable; left open) or on the system id.</summary>
        public XmlReader CreateReader()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            if (ByteStream == null)
                return XmlReader.Create(SystemId, settings);
            if (ByteStream.CanSeek)
                ByteStream.Position = 0;
            return SystemId == null ? XmlReader.Create(ByteStream, settings)
                                    : XmlReader.Create(ByteStream, settings, SystemId);
        }
    }

    /// <summary>An XSLT stylesheet source.</summary>
    public class BasicSource : XmlSource
    {
        public BasicSource(string path) : base(path)
        {
        }
    }

    /// <summary>Transformation input wrapping an XmlSource.</summary>
    public class SaxSource
    {
        public SaxSource(XmlSource source)
        {
            Source = source;
        }

        public XmlSource Source { get; }
    }

    /// <summary>Transformation output written to a stream.</summary>
    public class GenericResult
    {
        public GenericResult(Stream output)
        {
            Output = output;
        }

        public Stream Output { get; }
    }
}
