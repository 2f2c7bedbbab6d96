using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>A one-item sequence wrapping any item.</summary>
    [Serializable]
    public class SingleItem : GenericValue
    {
        public SingleItem(XQItem item)
        {
            this.item = item;
        }
    }

    /// <summary>A one-node sequence.</summary>
    [Serializable]
    public class SingleNode : SingleItem
    {
        public SingleNode(BasicNode node) : base(node)
        {
        }
    }
}
