using System.Globalization;

namespace System.Qizx.XQuery
{
    /// <summary>What a comparison needs: collation (null = codepoints), empty ordering, implicit timezone (minutes).</summary>
    public interface ComparisonContext
    {
        bool emptyGreatest();
        CompareInfo getCollator();
        int ImplicitTimezone { get; }
    }
}
