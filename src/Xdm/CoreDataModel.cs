namespace System.Qizx.Xdm
{
    /// <summary>Data shared by the nodes of one tree: its document and base URI.</summary>
    [Serializable]
    public class CoreDataModel
    {
        internal string _baseURI;
        internal XdmDocument _ownerDocument;

        public CoreDataModel(string baseURI) { _baseURI = baseURI; }

        public XdmDocument OwnerDocument { get { return _ownerDocument; } }
    }
}
