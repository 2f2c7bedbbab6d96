/*
 * Child-axis step without predicates: eval takes the focus's current item, requires it to be a
 * node, and returns its children filtered by nodeTest, which the parameterless constructor leaves
 * null.
 */
using System;

using System.Qizx.Xdm;
using System.Qizx.Api;

namespace System.Qizx.XQuery.Op
{
	/// <summary> A special implementation (with no predicate) of child axis step.
	/// 
	/// </summary>
	public class ChildStep:BasicStep
	{
		
		public ChildStep():base(null)
		{
		}
		
		public ChildStep(NodeFilter nodeTest):base(nodeTest)
		{
		}
		
		public override void Dump(ExprDisplay d)
		{
			d.header (this);
			d.property("nodeTest", this.nodeTest == null?null:this.nodeTest.ToString());
		}
		
		/// <summary>
		/// Data-model failures while listing children are converted through dmError; a non-node
		/// context item is reported as XPTY0020.
		/// </summary>
		public override XQValue eval(Focus focus, EvalContext context, XQValue recycled)
		{
			checkFocus(focus, context);

            XQItem context_node = focus.currentItem();
            if (!context_node.IsNode)
                context.error("XPTY0020", this, "context item is a not a Node");
			try
			{
				return context_node.GetBasicNode().GetChildren(nodeTest);
			}
			catch (DataModelException e)
			{
				return dmError(context, e);
			}
		}
		
		public override int Flags
		{
            get { return 13; }
		}
	}
}
