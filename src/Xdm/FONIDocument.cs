using System.Qizx.Api;

namespace System.Qizx.Xdm
{
    /// <summary>Document produced by DocumentParser (an XdmDocument).</summary>
    public class FONIDocument : XdmDocument
    {
        public FONIDocument(string baseURI) : base(baseURI) { }
    }

    /// <summary>Data model view of a parsed document.</summary>
    public class FONIDataModel
    {
        private readonly FONIDocument doc;

        public FONIDataModel(FONIDocument doc)
        {
            this.doc = doc;
        }

        public virtual Item DocumentNode { get { return doc; } }
    }
}
