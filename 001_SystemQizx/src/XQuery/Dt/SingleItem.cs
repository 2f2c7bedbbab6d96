using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>A one-item sequence wrapping any item.</summary>
    [Serializable]
    public class SingleItem : GenericValue
    {
        private bool started;

        public SingleItem(XQItem item)
        {
            this.item = item;
        }

        public override bool Next()
        {
            if (started)
                return false;
            return started = true;
        }

        public override XQValue BornAgain()
        {
            return new SingleItem(item);
        }
    }

    /// <summary>A one-node sequence.</summary>
    [Serializable]
    public class SingleNode : SingleItem
    {
        public SingleNode(BasicNode node) : base(node)
        {
        }

        public override XQValue BornAgain()
        {
            return new SingleNode((BasicNode) item);
        }
    }
}
