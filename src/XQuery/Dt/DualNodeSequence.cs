using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Dt
{
    /// <summary>Base of binary node-set operators: holds both inputs and their current nodes.</summary>
    [Serializable]
    public abstract class DualNodeSequence : GenericValue
    {
        protected XQValue s1, s2;
        protected BasicNode n1, n2;

        /// <summary>Stores both inputs and loads their first nodes (null when empty).</summary>
        protected void init(XQValue s1, XQValue s2)
        {
            this.s1 = s1;
            this.s2 = s2;
            n1 = s1.Next() ? s1.GetBasicNode() : null;
            n2 = s2.Next() ? s2.GetBasicNode() : null;
        }
    }
}
