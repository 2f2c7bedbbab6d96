namespace System.Qizx.Api
{
    /// <summary>Base of the exceptions of the library; may carry an error code such as "XPTY0004".</summary>
    [Serializable]
    public class QizxException : Exception
    {
        protected string errorCode;

        public QizxException(string message) : base(message) { }
        public QizxException(string message, Exception cause) : base(message, cause) { }

        public virtual string getErrorCode()
        {
            return errorCode;
        }
    }
}
