using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Op
{
    /// <summary>
    /// Axis step. naturalStepOrder is false for reverse axes, whose steps then reverse
    /// the axis sequence into document order.
    /// </summary>
    [Serializable]
    public abstract class BasicStep : Expression
    {
        protected NodeFilter nodeTest;
        protected bool naturalStepOrder;

        public BasicStep(NodeFilter nodeTest)
        {
            this.nodeTest = nodeTest;
            naturalStepOrder = !(this is ReverseStep);
            type = XQType.NODE.star;
        }

        public override XQValue eval(Focus focus, EvalContext context)
        {
            return eval(focus, context, null);
        }

        public abstract XQValue eval(Focus focus, EvalContext context, XQValue recycled);
    }
}
