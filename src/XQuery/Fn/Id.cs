/*
 * Implements fn:id with an optional node argument. expandIds evaluates the string argument, splits
 * each string on spaces and keeps the trimmed tokens that XMLUtil.isName accepts. Exec takes the
 * given node or the context item and moves to its owning document. It asks the document for the
 * nodes matching each id, gathers them in a NodeSortExpr.Sequence and sorts them. The eval
 * overload with isIdref passes that flag straight to GetIdMatchingNodes.
 */
using System;
using System.Collections;
using System.Qizx.Xdm;
using System.Qizx.Api;
using System.Qizx.Util.Basic;
using System.Qizx.XQuery.Op;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Impl;

namespace System.Qizx.XQuery.Fn
{
	/// <summary>
	/// XPath function fn:id
	/// </summary>
	public class Id : Function
	{
		internal static Prototype[] protos =
		{
			Prototype.fn ("id", XQType.ELEMENT.star, typeof (Exec))
				.arg ("arg", XQType.STRING.star),
			Prototype.fn ("id", XQType.ELEMENT.star, typeof (Exec))
				.arg ("arg", XQType.STRING.star)
				.arg ("node", XQType.NODE),
		};
		public override Prototype[] Protos {
			get { return protos; }
		}

		// static utility: turns ids to parts
		internal static ArrayList expandIds (Expression expression, Focus focus, EvalContext context)
		{
			XQValue idrefs = expression .eval (focus, context);
			ArrayList partList = new ArrayList ();
			while (idrefs .Next ()) {
				string idStr = idrefs .ValueAsString;
				// Split on a single space yields empty strings where spaces repeat; for example,
				// "a  b" gives "a", "" and "b". The check below drops the empty tokens.
				foreach (string part in idStr .Split (' ')) {
					string idPart = part .Trim ();
					// Tokens that are empty after trimming, or that are not names, are skipped
					// silently rather than reported.
					if (!string.IsNullOrEmpty (idPart) && XMLUtil .isName (idPart))
						partList .Add (idPart);
				}
			}
			return partList;
		}

		public class Exec : Call
		{
			public override XQValue eval (Focus focus, EvalContext context)
			{
				// The plain fn:id path passes false; the flag only selects the lookup mode of
				// GetIdMatchingNodes.
				return eval (focus, context, false);
			}
			
			public virtual XQValue eval (Focus focus, EvalContext context, bool isIdref)
			{
				ArrayList idList = Id .expandIds (args[0], focus, context);
				BasicNode argNode = null;
				
				if (args .Length == 2)
					argNode = args [1] .EvalAsNode (focus, context);
				else {
					// With one argument, the context item is the node to search from, so a missing
					// focus must be reported before it is read.
					checkFocus (focus, context);
					argNode = focus.currentItem ().GetBasicNode ();
				}
				context.at (this);
				
				NodeSortExpr.Sequence result = null;
				try {
					// Lookups run against the owning document. A node with no document, or whose
					// owner is not a document node, raises FODC0001.
					argNode = (BasicNode) argNode .OwnerDocument;
					if (argNode==null || argNode .NodeType != XdmNodeType.Document)
						context .error ("FODC0001", this, "node is not within a document");
					
					for (int i = 0; i < idList .Count; i++) {
						String id = (String) idList [i];
						BasicNode[] matches = argNode .GetIdMatchingNodes (id, isIdref);
						if (matches == null)
							continue;
						
						// The result is created on the first id that has matches, and later
						// matches are appended. Results from several ids therefore arrive grouped
						// by id order, and the sort below is needed to order them.
						if (result == null)
							result = new NodeSortExpr.Sequence (matches, matches.Length);
						else
							result .addNodes (matches, matches.Length);
					}
				} catch (DataModelException e) {
					dmError (context, e);
				}
				// When no id matched anything, the empty sequence is returned and no sort is done.
				if (result == null)
					return XQValues.Empty;
				
				result .sort ();
				return result;
			}
		}
	}
}
