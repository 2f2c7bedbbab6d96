using System;

namespace System.Qizx.Api.Util
{
    /// <summary>Invalid date, time or duration value.</summary>
    public class XQDateTimeException : Exception
    {
        public XQDateTimeException(string message) : base(message)
        {
        }
    }
}
