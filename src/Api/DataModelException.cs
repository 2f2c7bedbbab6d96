namespace System.Qizx.Api
{
    /// <summary>Error raised by a data model (node) operation.</summary>
    [Serializable]
    public class DataModelException : QizxException
    {
        public DataModelException(string message) : base(message) { }
        public DataModelException(string code, string message) : base(message) { errorCode = code; }
    }
}
