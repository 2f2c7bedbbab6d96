/*
 * Small helpers: a hash for doubles, a type's short name and a char-array slice.
 */
using System;

namespace System.Qizx.Util.Basic
{
    public class Utils
    {
        public static int hashDouble(double d)
        {
            // -0.0 equals 0.0, so it is mapped to +0.0 to hash alike; the two 32-bit halves are
            // then folded, e.g. 1.0 gives 0x3FF00000.
            long bits = BitConverter.DoubleToInt64Bits(d == 0 ? 0.0 : d);
            return (int) (bits ^ (bits >> 32));
        }

        /// <summary>Class name without namespace.</summary>
        public static string shortClassName(Type t)
        {
            return t.Name;
        }

        public static char[] subArray(char[] array, int start, int count)
        {
            char[] result = new char[count];
            Array.Copy(array, start, result, 0, count);
            return result;
        }
    }
}
