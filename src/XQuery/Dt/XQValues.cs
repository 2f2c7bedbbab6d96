/*
 * Holds the single shared empty-sequence value.
 */
namespace System.Qizx.XQuery.Dt
{
    /// <summary>Common values.</summary>
    public static class XQValues
    {
        /// <summary>The empty sequence.</summary>
        public static readonly XQValue Empty = new EmptySequence();

        [Serializable]
        private class EmptySequence : BaseValue
        {
            public EmptySequence() { itemType = XQType.NONE; }
            /// <summary>
            /// Next is false from the start, so iteration yields no items.
            /// </summary>
            public override bool Next() { return false; }
            /// <summary>
            /// There is no position to reset, so the same instance serves as its own fresh copy.
            /// </summary>
            public override XQValue BornAgain() { return this; }
        }
    }
}
