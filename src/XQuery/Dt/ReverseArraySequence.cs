namespace System.Qizx.XQuery.Dt
{
    /// <summary>Iterates its input sequence in reverse order (reverse axes).</summary>
    [Serializable]
    public class ReverseArraySequence : ArraySequence
    {
        public ReverseArraySequence(XQValue value) : base(8, value)
        {
            while (value.Next())
                addItem(value.Item);
            Array.Reverse(items, 0, size);
        }
    }
}
