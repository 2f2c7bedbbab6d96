/*
 * Appends bytes into a growing list of fixed-size blocks, so written byte data is never moved into
 * a larger array.
 */
using System;

namespace System.Qizx.Util.IO
{
    /// <summary>Multi-block byte output; its blocks can be read back with CoreByteInput.</summary>
    [Serializable]
    public class CoreByteOutput
    {
        /// <summary>
        /// blocks and blockSizes are parallel; only the last block can be partly filled.
        /// </summary>
        internal sbyte[][] blocks = new sbyte[4][];
        internal int[] blockSizes = new int[4];
        internal int blockCount;
        internal int bufferSize;

        public CoreByteOutput() : this(8192)
        {
        }

        public CoreByteOutput(int bufferSize)
        {
            this.bufferSize = bufferSize;
        }

        public virtual void putByte(int b)
        {
            // A new block starts when none exists or the last is full: with a size of 8192, byte
            // 8193 opens block 2.
            if (blockCount == 0 || blockSizes[blockCount - 1] == bufferSize) {
                if (blockCount == blocks.Length) {
                    Array.Resize(ref blocks, blockCount * 2);
                    Array.Resize(ref blockSizes, blockCount * 2);
                }
                blocks[blockCount++] = new sbyte[bufferSize];
            }
            // Values above 127 wrap to a negative sbyte, e.g. 200 is stored as -56.
            blocks[blockCount - 1][blockSizes[blockCount - 1]++] = (sbyte) b;
        }
    }
}
