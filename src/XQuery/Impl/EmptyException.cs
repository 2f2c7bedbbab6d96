using System.Qizx.Api;

namespace System.Qizx.XQuery.Impl
{
    /// <summary>Thrown where a value is required and the empty sequence is met.</summary>
    public class EmptyException : EvaluationException
    {
        public EmptyException() : base("XPTY0004", "empty sequence")
        {
        }

        public static EmptyException instance()
        {
            return new EmptyException();
        }
    }
}
