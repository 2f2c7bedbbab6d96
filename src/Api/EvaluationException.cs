/*
 * Exceptions raised during expression evaluation. A code given as a string or a QName is stored in
 * the inherited errorCode field, which getErrorCode returns.
 */
namespace System.Qizx.Api
{
    /// <summary>Error raised while evaluating an expression; the code is a string like "FORG0001".</summary>
    [Serializable]
    public class EvaluationException : QizxException
    {
        public EvaluationException(string message) : base(message) { }
        public EvaluationException(string message, Exception cause) : base(message, cause) { }
        public EvaluationException(string code, string message) : base(message) { errorCode = code; }
        public EvaluationException(string code, string message, Exception cause) : base(message, cause) { errorCode = code; }
        /// <summary>
        /// A null QName leaves the code null; otherwise the code keeps only the QName's local name,
        /// not its namespace.
        /// </summary>
        public EvaluationException(QName code, string message) : base(message) { errorCode = code == null ? null : code.Name; }
    }
}
