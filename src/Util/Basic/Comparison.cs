/*
 * Three-way comparison of two ints, giving -1, 0 or 1.
 */
using System;

namespace System.Qizx.Util.Basic
{
    public class Comparison
    {
        /// <summary>-1, 0 or 1.</summary>
        public static int of(int a, int b)
        {
            return a < b ? -1 : a > b ? 1 : 0;
        }
    }
}
