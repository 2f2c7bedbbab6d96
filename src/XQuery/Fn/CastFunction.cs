using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
    /// <summary>Base of the xs: constructor functions: a cast of the argument to the return type.</summary>
    [Serializable]
    public abstract class CastFunction : Function
    {
        public class Exec : Call
        {
            public override XQValue eval(Focus focus, EvalContext context)
            {
                XQItem item = args[0].evalAsOptItem(focus, context);
                context.at(this);
                if (item == null)
                    return XQValues.Empty;
                XQItem res = prototype.returnType.itemType().cast(item);
                XQValue v = res as XQValue;
                return v != null ? v.BornAgain() : new SingleItem(res);
            }
        }
    }
}
