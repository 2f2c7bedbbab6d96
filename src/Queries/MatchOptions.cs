/*
 * Stores full-text match settings as public fields: each int setting starts at UNSPECIFIED and the
 * language and thesauri settings start null.
 */
namespace System.Qizx.Queries
{
    /// <summary>Full-text match options; UNSPECIFIED / null means inherited from the enclosing expression.</summary>
    [Serializable]
    public class MatchOptions
    {
        public const int UNSPECIFIED = -1;

        public int caseSensitivity = UNSPECIFIED;
        public int diacritics = UNSPECIFIED;
        public string language;
        public int stemming = UNSPECIFIED;
        public object thesauri;
        public int wildcards = UNSPECIFIED;

        public MatchOptions()
        {
        }

        /// <summary>
        /// Field-by-field shallow copy; other must not be null, and both instances end up sharing
        /// the same thesauri object.
        /// </summary>
        public MatchOptions(MatchOptions other)
        {
            caseSensitivity = other.caseSensitivity;
            diacritics = other.diacritics;
            language = other.language;
            stemming = other.stemming;
            thesauri = other.thesauri;
            wildcards = other.wildcards;
        }
    }
}
