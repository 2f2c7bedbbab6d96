/*
 * Collects node replacements during evaluation and performs them later, so the trees stay
 * unchanged until apply runs. replaceNodes evaluates the target and content of an updating
 * expression at once and stores the result. apply then rewrites the Xdm trees in recording order
 * and empties the list.
 */
using System.Collections.Generic;
using System.Text;
using System.Qizx.Xdm;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery
{
    /// <summary>
    /// Pending updates of an evaluation: recorded by updating expressions, performed on the
    /// Xdm tree by apply().
    /// </summary>
    public class UpdateList
    {
        /// <summary>
        /// Exactly one of content and value is set; apply treats a null content as value mode.
        /// </summary>
        private class Replacement
        {
            internal XdmNode target;
            internal List<object> content; // XdmNode or string (text), node mode
            internal string value;         // value mode
        }

        /// <summary>
        /// Kept in recording order, which is the order apply performs them in.
        /// </summary>
        private readonly List<Replacement> pending = new List<Replacement>();

        /// <summary>Records the replacement of the target node (where) by the content (what),
        /// or of its value when the mode is ReplaceExpr.VALUE.</summary>
        public virtual void replaceNodes(Expression expr, Focus focus, EvalContext context)
        {
            UpdatingExpr upd = (UpdatingExpr) expr;
            // A target that is not an XdmNode becomes null through the as cast and reports
            // XUTY0008.
            XdmNode target = upd.where.EvalAsNode(focus, context) as XdmNode;
            if (target == null)
                context.error("XUTY0008", expr, "target is not an updatable node");
            XQValue v = upd.what == null ? null : upd.what.eval(focus, context);
            Replacement r = new Replacement { target = target };
            // Value mode joins the string values of all items with single spaces, e.g. ("a", 1)
            // becomes "a 1"; an empty or missing content gives the empty string.
            if (upd.mode == ReplaceExpr.VALUE) {
                StringBuilder sb = new StringBuilder();
                while (v != null && v.Next())
                    sb.Append(sb.Length > 0 ? " " : "").Append(v.ValueAsString);
                r.value = sb.ToString();
            } else {
                // Node mode needs a parent element to insert into; this is checked here because
                // apply casts the parent without checking.
                if (!(target.ParentNode is XdmElement))
                    context.error("XUDY0009", expr, "target node has no parent");
                r.content = new List<object>();
                bool prevAtom = false;
                while (v != null && v.Next()) {
                    XdmNode n = v.IsNode ? v.GetBasicNode() as XdmNode : null;
                    // A document node contributes its children, not itself.
                    if (n != null && n.NodeType == Api.XdmNodeType.Document) {
                        for (XdmNode c = n.FirstChild; c != null; c = c.NextSibling as XdmNode)
                            r.content.Add(c);
                    } else if (n != null)
                        r.content.Add(n);
                    else if (v.IsNode)
                        context.error("XUTY0010", expr, "replacement node is not updatable");
                    else if (prevAtom)
                        r.content[r.content.Count - 1] += " " + v.ValueAsString;
                    else
                        r.content.Add(v.ValueAsString);
                    // prevAtom makes adjacent atoms merge into one string, and it resets after
                    // each node, so (1, 2, <a/>, 3) gives ["1 2", a, "3"].
                    prevAtom = n == null;
                }
            }
            // Only records the replacement; the tree is untouched until apply.
            pending.Add(r);
        }

        /// <summary>Performs the pending updates on the trees, then clears the list.</summary>
        public virtual void apply()
        {
            foreach (Replacement r in pending) {
                if (r.content == null) {
                    // Value mode replaces the target's text content.
                    r.target.InnerText = r.value;
                    continue;
                }
                XdmElement parent = (XdmElement) r.target.ParentNode;
                XdmDocument doc = parent.OwnerDocument;
                XdmNode prev = null;
                foreach (object o in r.content) {
                    // Nodes are imported into the parent's document, and strings become text
                    // nodes.
                    XdmNode n = o is XdmNode ? doc.ImportNode((XdmNode) o) : doc.CreateTextNode((string) o);
                    // The first new node takes the target's place, and each later one goes after
                    // the previous, keeping content order: [x, "t", y] gives ReplaceChild with x,
                    // then "t" after x, then y after "t".
                    if (prev == null)
                        parent.ReplaceChild(n, r.target);
                    else
                        parent.InsertAfter(n, prev);
                    prev = n;
                }
                // Empty content deletes the target.
                if (prev == null)
                    parent.RemoveChild(r.target);
            }
            // Clearing stops a second apply from performing the same updates again.
            pending.Clear();
        }
    }
}
