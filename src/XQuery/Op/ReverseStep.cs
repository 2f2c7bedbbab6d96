/*
 * Base for steps on reverse axes. Flags reports HAS_REVERSESTEP unless naturalStepOrder is set.
 * AncestorStep produces the ancestors of the context node that pass nodeTest. When natural order
 * is not requested, it wraps that sequence in a ReverseArraySequence.
 */
using System.Qizx.Util.Basic;

namespace System.Qizx.XQuery.Op
{
    /**
     * A Step on a reverse axis.
     */
    [Serializable]
    public abstract class ReverseStep : BasicStep
    {
        public override int Flags {
            // The reverse-step flag is raised only when the step does not keep its natural order.
            get { return naturalStepOrder ? 0 : HAS_REVERSESTEP; }
        }

        public ReverseStep(Xdm.NodeFilter nodeTest) :  base(nodeTest)
        {
        }
    }

    //======================================================================
    //  ancestor axis
    //======================================================================

    [Serializable]
    public class AncestorStep : ReverseStep
    {
        public AncestorStep(Xdm.NodeFilter nodeTest) :  base(nodeTest)
        {
        }
        public override void Dump(ExprDisplay d)
        {
            d.header(this);
            d.property("nodeTest", nodeTest == null ? null : nodeTest.ToString());
        }
        public override XQValue eval(Focus focus, EvalContext context,
                                     XQValue recycled)
        {
            // A context item is required; checkFocus runs before the item is read.
            checkFocus(focus, context);

            try {
                XQValue seq = focus.currentItem().GetBasicNode().GetAncestors(nodeTest);
                // The ancestors are returned as produced when naturalStepOrder is set; otherwise
                // they are reversed.
                return naturalStepOrder ? seq
                        : new Dt.ReverseArraySequence(seq);
            } catch (Api.DataModelException e) {
                // A data model error is passed to dmError, and its result is returned in place of
                // a sequence.
                return dmError(context, e);
            }
        }
    }
}
