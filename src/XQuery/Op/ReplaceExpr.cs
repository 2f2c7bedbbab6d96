/*
 * Updating replace expression: eval records the replacement in the context's update list, reports
 * data-model errors with their own code, and yields an empty sequence.
 */
using System.Qizx.Xdm;
using System.Qizx.XQuery.Dt;
using System.Qizx.Api;

namespace System.Qizx.XQuery.Op
{
	/// <summary> Node replacing expression: replace node/text ...</summary>
	public class ReplaceExpr:UpdatingExpr
	{
		
		public override XQValue eval(Focus focus, EvalContext context)
		{
			try
			{
				context.UpdateList.replaceNodes(this, focus, context);
			}
			catch (DataModelException e)
			{
				context.error(e.getErrorCode(), this, e.Message);
			}
			return XQValues.Empty;
		}
		public ReplaceExpr():base()
		{
		}
		public const int VALUE = 1;
	}
}
