namespace System.Qizx.XQuery.Fn
{
    /// <summary>Base of extension functions, in the EXTENSIONS_NS namespace.</summary>
    [Serializable]
    public abstract class ExtensionFunction : Function
    {
        public const string EXTENSIONS_NS = "urn:xfn-extensions";
    }
}
