namespace System.Qizx.Api.Util.FullText
{
    /// <summary>Base of the default word sieve.</summary>
    [Serializable]
    public class DefaultTextTokenizer
    {
    }
}
