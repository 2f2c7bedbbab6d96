namespace System.Qizx.XQuery.Dt
{
    /// <summary>xs:NCName; base of types derived from it (ID ...).</summary>
    [Serializable]
    public class NCNameType : XQItemType
    {
        public NCNameType() : base("NCName", XQType.NCNAME ?? XQType.NAME, Q_STRING)
        {
        }
    }
}
