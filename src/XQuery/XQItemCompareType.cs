namespace System.Qizx.XQuery
{
    /// <summary>Flag bits for XQItem.CompareTo.</summary>
    public class XQItemCompareType
    {
        /// <summary>value comparison (eq, lt ...): untypedAtomic compares as string.</summary>
        public const int COMPAR_VALUE = 1;
        /// <summary>ordering needed (lt, gt ...), not only equality.</summary>
        public const int COMPAR_ORDER = 2;
    }
}
