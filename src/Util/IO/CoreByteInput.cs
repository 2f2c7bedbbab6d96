/*
 * Reads bytes from a list of blocks, one block per refill of the base buffer. Blocks are appended
 * with store or shared from a CoreByteOutput, and readBuffer serves them in order until blockPtr
 * reaches blockCount.
 */
using System;

namespace System.Qizx.Util.IO
{
	/// <summary> Multi-block byte input.
	/// 
	/// </summary>
	[Serializable]
	public class CoreByteInput : ByteInputBase
	{

		internal sbyte[][] blocks;
		internal int[] blockSizes;
		internal int blockCount;
		internal int blockPtr;
		
		public CoreByteInput():base(8192)
		{
            blocks = new sbyte[4][];
            blockSizes = new int[blocks.Length];
		}
		
		public CoreByteInput(CoreByteOutput source):base(source.bufferSize)
		{
			this.blocks = source.blocks;
			this.blockSizes = source.blockSizes;
			this.blockCount = source.blockCount;
		}
		
		public CoreByteInput(sbyte[] data, int size):base(data, size)
		{
		}
		
		public virtual void  restartOn(sbyte[] buffer, int size)
		{
			this.data = buffer;
			this.bufSize = size;
			this.ptr = 0;
		}

		/// <summary>
		/// Copies the next block into data and returns its length, or -1 once all blockCount blocks
		/// are consumed; data must hold at least that many bytes. With null blockSizes, each
		/// block's full array length is used.
		/// </summary>
		protected internal override int readBuffer()
		{
			if (blockPtr >= blockCount)
				return - 1;
			int dataLength = blockSizes == null?blocks[blockPtr].Length:blockSizes[blockPtr];
			Array.Copy(blocks[blockPtr], 0, data, 0, dataLength);
			blockPtr++;
			return dataLength;
		}
		
		public virtual void  store(sbyte[] data, int size)
		{
			if (blockCount >= blocks.Length)
			{
				sbyte[][] oldBlocks = blocks;
				blocks = new sbyte[oldBlocks.Length * 2][];
				Array.Copy(oldBlocks, 0, blocks, 0, oldBlocks.Length);
				int[] oldSizes = blockSizes;
				blockSizes = new int[oldBlocks.Length * 2];
				Array.Copy(oldSizes, 0, blockSizes, 0, oldBlocks.Length);
			}
			blocks[blockCount] = data;
			blockSizes[blockCount++] = size;
		}
	}
}
