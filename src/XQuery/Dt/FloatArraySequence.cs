using System.Qizx.Util;

namespace System.Qizx.XQuery.Dt
{
    /**
     * A specialized storage for a sequence of float item.
     * This representation is mostly internal, it has a minimal implementation.
     * <p>CAUTION: only use with float INSTANCE</p>
     */
    [Serializable]
    public class FloatArraySequence : GenericValue
    {
        protected internal float[] items;
        protected internal int size;
        protected internal int index = -1;

        public FloatArraySequence(float[] items, int size)
        {
            this.items = items;
            this.size = size;
        }
        public override bool Next()
        {
            if (!(++index < size))
                return false;
            item = new SingleFloat(items[index]);
            return true;
        }

        public override XQItem QuickIndex(long index)
        {
            return index <= 0 || index > size ? null : new SingleFloat(items[(int)index - 1]);
        }

        public override XQValue BornAgain()
        {
            return new FloatArraySequence(items, size);
        }

        /**
         * Expand into an array starting at index 1, items[0] holds the length
         */
        internal static float[] unroll(XQValue value)
        {
            float[] items = new float[8];
            int size = 1;
            while (value.Next()) {
                if (size >= items.Length) {
                    float[] oldItems = items;
                    items = new float[oldItems.Length * 2];
                    Array.Copy(oldItems, 0, items, 0, oldItems.Length);
                }
                items[size++] = value.ValueAsFloat;
            }
            items[0] = size - 1;
            return items;
        }

        /**
         * Expand into a proper array with no internal offset and no length slot.
         */
        public static float[] expandFloats(XQValue value)
        {
            float[] items = unroll(value);

            int nItems = (int) items[0];
            float[] floats = new float[nItems];
            for (int i = 0; i < nItems; i++)
                floats[i] = items[i + 1];
            return floats;
        }
    }
}
