/*
 * Evaluates the ancestor-or-self axis from the context node. It asks the node for its
 * ancestors-or-self that pass nodeTest, and wraps the result in ReverseArraySequence unless
 * naturalStepOrder is set. Data model errors go through dmError.
 */
using System.Qizx.Xdm;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Op
{
    public class AncestorOrSelfStep : AncestorStep
    {
        public AncestorOrSelfStep (NodeFilter nodeTest) : base(nodeTest)
        {
        }

        public override void Dump (ExprDisplay d)
        {
            d.header (this);
            d.property ("nodeTest", nodeTest == null ? null : nodeTest.ToString ());
        }

        public override XQValue eval (Focus focus, EvalContext context, XQValue recycled)
        {
            // The axis needs a context item, so a missing focus is reported before the node is
            // read.
            checkFocus (focus, context);
            try {
                XQValue result = focus.currentItem ().GetBasicNode ().GetAncestorsOrSelf (nodeTest);
                return naturalStepOrder ? result : new ReverseArraySequence (result);
            } catch (Api.DataModelException e) {
                return dmError (context, e);
            }
        }
    }
}
