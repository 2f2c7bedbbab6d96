/*
 * Raises a type error as an EvaluationException, with XPTY0004 unless the caller passes another
 * error code.
 */
using System.Qizx.Api;

namespace System.Qizx.XQuery
{
    /// <summary>Type error, by default XPTY0004.</summary>
    [Serializable]
    public class XQTypeException : EvaluationException
    {
        public XQTypeException(string message) : base("XPTY0004", message) { }
        public XQTypeException(string code, string message) : base(code, message) { }
    }
}
