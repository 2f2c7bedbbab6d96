using System.Qizx.Queries;

namespace System.Qizx.XQuery.Op
{
    /// <summary>Positional filters of a full-text selection, as expressions.</summary>
    [Serializable]
    public class FTPosFilters : PosFilters
    {
        public Expression windowExpr;
        /// <summary>Unit of the window (1 = words).</summary>
        public int windowUnit;
        public RangeExpr distance;
    }
}
