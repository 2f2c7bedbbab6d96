namespace System.Qizx.XQuery
{
    /// <summary>A sequence cursor: call Next() first; the XQItem accessors answer for the current item.</summary>
    public interface XQValue : XQItem
    {
        bool Next();
        XQItem Item { get; }
        XQValue BornAgain();
    }
}
