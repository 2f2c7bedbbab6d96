/*
 * A sequence backed by a growing item array, filled with addItem or copy and read with Next;
 * BornAgain restarts reading over the same array.
 */
namespace System.Qizx.XQuery.Dt
{
    /// <summary>A materialised sequence of items.</summary>
    [Serializable]
    public class ArraySequence : GenericValue
    {
        protected XQItem[] items;
        protected int size;
        /// <summary>
        /// -1 means before the first item; Next pre-increments, so the first call reads items[0].
        /// </summary>
        protected int index = -1;

        /// <summary>origin: the sequence the items come from (not kept).</summary>
        public ArraySequence(int initialSize, XQValue origin)
        {
            // At least one slot, so doubling in addItem never yields zero capacity.
            items = new XQItem[Math.Max(initialSize, 1)];
        }

        public virtual void addItem(XQItem item)
        {
            if (size == items.Length)
                Array.Resize(ref items, size * 2);
            items[size++] = item;
        }

        /// <summary>Materialises the rest of a sequence.</summary>
        public static XQValue copy(XQValue value)
        {
            ArraySequence seq = new ArraySequence(8, value);
            // Consumes value from its current position; items already passed are not included.
            while (value.Next())
                seq.addItem(value.Item);
            return seq;
        }

        public override bool Next()
        {
            if (index + 1 >= size)
                return false;
            item = items[++index];
            return true;
        }

        public override XQValue BornAgain()
        {
            ArraySequence seq = new ArraySequence(0, null);
            // The array is shared, not copied; the new sequence starts before its first item.
            seq.items = items;
            seq.size = size;
            return seq;
        }
    }
}
