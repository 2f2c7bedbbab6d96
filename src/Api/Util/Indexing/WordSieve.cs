namespace System.Qizx.Api.Util.Indexing
{
    /// <summary>Word filter used by full-text indexing.</summary>
    public interface WordSieve
    {
        WordSieve copy();
    }
}
