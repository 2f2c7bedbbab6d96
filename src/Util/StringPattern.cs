using System.Qizx.Util.Basic;

namespace System.Qizx.Util
{
    /**
     * Base class to implement string matching patterns (wildcards).
     */
    [Serializable]
    public abstract class StringPattern
    {
        public const int MATCH = 0;
        public const int NOMATCH = 1;
        public const int BEYOND = 2;

        /** the pattern as an array of codepoint values */
        protected internal char[] _pattern;
        /** the fixed prefix if any */
        protected internal char[] _fixedPrefix;
        /** the start offset in _fixedPrefix of the fixed prefix */
        protected internal int _fixedPrefixStart;

        /** true if compare is case sensitive */
        protected internal bool _caseSensitive;
        /* Tests if the string matches the pattern.
         * @return MATCH, NOMATCH or BEYOND
         */
        public abstract int match(char[] text);

        //--------------Generic ------------------------------------------
        public StringPattern()
        {
        }
        public StringPattern(char[] pattern, int length)
        {
            setPattern(pattern, length);
        }

        /** Tests if the string matches the pattern. */
        public virtual bool matches(char[] text)
        {
            return match(text) == StringPattern.MATCH;
        }

        /** Tests if the string matches the pattern.
         * @param value  value to test
         * @return true if matches */
        public virtual bool matches(string value)
        {
            return matches(value.ToCharArray());
        }

        /**
         * Returns true if this pattern is a single string.
         */
        public virtual bool singleMatch()
        {
            return false;
        }

        /**
         * Store the pattern.
         *
         * @param pattern
         *           the pattern
         * @param length
         *           number of chars in pattern
         */

        protected internal virtual void setPattern(char[] pattern, int length)
        {
            _pattern = pattern;
            if (pattern != null) {
                _pattern = Utils.subArray(pattern, 0, length);
                // default:
                _fixedPrefix = _pattern;
                _fixedPrefixStart = _fixedPrefix.Length;
            }
        }

        /**
         * Returns the fixed prefix across the pattern. This prefix is used for
         * searching in an index.
         *
         * @return array of chars representing fixed prefix across the pattern
         */
        public virtual char[] fixedPrefix()
        {
            return _fixedPrefix;
        }

        /**
         * Return the pattern of this Matcher as a char array
         *
         * @return this pattern as a char array
         */
        public virtual char[] getPattern()
        {
            return _pattern;
        }

        public override string ToString()
        {
            return Utils.shortClassName(this.GetType()) +
                "(" + new string(_pattern) + ")";
        }
    }
}
