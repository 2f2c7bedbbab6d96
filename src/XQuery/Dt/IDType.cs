namespace System.Qizx.XQuery.Dt
{
    /**
     * QName specific type for ID names.
     */
    [Serializable]
    public class IDType : NCNameType
    {
        public override string ShortName {
            get { return "ID"; }
        }
    }
}
