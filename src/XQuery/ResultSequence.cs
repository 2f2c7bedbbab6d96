using System.Qizx.Api;

namespace System.Qizx.XQuery
{
    /// <summary>Wraps an XQValue as an API item sequence.</summary>
    public class ResultSequence : ItemSequence
    {
        private readonly XQValue values;

        public ResultSequence(XQValue values)
        {
            this.values = values;
        }

        public virtual XQValue Values { get { return values; } }
    }
}
