namespace System.Qizx.XQuery
{
    /// <summary>Evaluation focus: holds the context item (null when there is none).</summary>
    public class Focus
    {
        protected XQItem item;

        public Focus(XQItem item)
        {
            this.item = item;
        }

        public virtual XQItem currentItem()
        {
            return item;
        }
    }
}
