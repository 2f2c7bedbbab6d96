/*
 * Fixed comparison settings passed to CompareTo: a collator, a timezone offset, and empty or NaN
 * values ordered first.
 */
using System.Globalization;

namespace System.Qizx.XQuery
{
    /// <summary>A simple comparison context holding a collator and an implicit timezone.</summary>
    public class BasicCompContext : ComparisonContext
    {
        private readonly CompareInfo collator;
        private readonly int implicitTimezone;

        public BasicCompContext(CompareInfo collator, int implicitTimezone)
        {
            // A null collator is kept, meaning codepoint comparison.
            this.collator = collator;
            this.implicitTimezone = implicitTimezone;
        }

        /// <summary>
        /// Always false, so compare(a, b, emptyGreatest) puts NaN before numbers.
        /// </summary>
        public virtual bool emptyGreatest() { return false; }
        public virtual CompareInfo getCollator() { return collator; }
        public virtual int ImplicitTimezone { get { return implicitTimezone; } }
    }
}
