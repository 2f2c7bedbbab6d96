/*
 * Holds error code constants, each string equal to its field name.
 */
namespace System.Qizx.XQuery
{
    /// <summary>Error codes.</summary>
    public static class XQException
    {
        public const string FOAR0002 = "FOAR0002";
        public const string FOCA0005 = "FOCA0005";
        public const string FODT0002 = "FODT0002";
    }
}
