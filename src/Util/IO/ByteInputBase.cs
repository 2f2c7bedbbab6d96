using System;

namespace System.Qizx.Util.IO
{
    /// <summary>Buffered byte input: readBuffer() refills data and returns the byte count, or -1 at the end.</summary>
    [Serializable]
    public abstract class ByteInputBase
    {
        protected internal sbyte[] data;
        protected internal int bufSize;
        protected internal int ptr;

        protected ByteInputBase(int bufferSize)
        {
            data = new sbyte[bufferSize];
        }

        protected ByteInputBase(sbyte[] data, int size)
        {
            this.data = data;
            bufSize = size;
        }

        protected internal abstract int readBuffer();

        /// <summary>Next byte (0..255), or -1 at the end.</summary>
        public virtual int read()
        {
            while (ptr >= bufSize) {
                int n = readBuffer();
                if (n < 0)
                    return -1;
                bufSize = n;
                ptr = 0;
            }
            return data[ptr++] & 0xff;
        }
    }
}
