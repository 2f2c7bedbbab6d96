/*
 * Base for expressions that build a node. contents holds the sub-expressions, and eval wraps the
 * node from EvalAsNode in a single-item value. Subclasses must override EvalAsNode, because the
 * inherited one goes through evalAsItem and eval, which would call back here.
 */
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Op
{
    /// <summary>Base of node constructors: the value is the node built by EvalAsNode.</summary>
    [Serializable]
    public abstract class NodeConstructor : Expression
    {
        protected Expression[] contents;

        protected NodeConstructor()
        {
            type = XQType.NODE;
        }

        public override Expression Child(int rank)
        {
            // A null contents array means no children for Dump and StaticCheck.
            return contents != null && rank < contents.Length ? contents[rank] : null;
        }

        public override Expression StaticCheck(ModuleContext context, int flags)
        {
            if (contents != null)
                for (int i = 0; i < contents.Length; i++)
                    contents[i] = context.staticCheck(contents[i], 0);
            return this;
        }

        public override XQValue eval(Focus focus, EvalContext context)
        {
            return new SingleNode(EvalAsNode(focus, context));
        }
    }
}
