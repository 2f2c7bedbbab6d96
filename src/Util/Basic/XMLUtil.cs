/*
 * XML name and surrogate helpers built on System.Xml and char checks.
 */
using System;
using System.Xml;

namespace System.Qizx.Util.Basic
{
    public class XMLUtil
    {
        /// <summary>True if s is an XML Name.</summary>
        public static bool isName(string s)
        {
            // VerifyName throws for a non-name or for null, and either case becomes false.
            try {
                XmlConvert.VerifyName(s);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        public static bool isSurrogateChar(char c)
        {
            return char.IsSurrogate(c);
        }

        /// <summary>Code point of a surrogate pair.</summary>
        public static int supplementalChar(char high, char low)
        {
            // E.g. 0xD83D, 0xDE00: (0x3D << 10) + 0x200 + 0x10000 = 0x1F600.
            return ((high - 0xD800) << 10) + (low - 0xDC00) + 0x10000;
        }
    }
}
