/*
 * Builds an indented text dump of an expression tree. Each Expression.Dump calls header and then
 * property or child for its parts, and child recurses into the sub-expression's Dump one level
 * deeper. The depth counter is shared state: every increment is paired with a decrement, so the
 * caller's level is restored afterwards.
 */
using System.Text;

namespace System.Qizx.XQuery.Op
{
    /// <summary>Collects an indented, readable text of an expression tree.</summary>
    public class ExprDisplay
    {
        private readonly StringBuilder text = new StringBuilder();
        private int depth;

        private void line(string s)
        {
            // Indents two spaces per level: a header at depth 0, a child label at 2 spaces, and
            // that child's own header at 4.
            text.Append(' ', 2 * depth).Append(s).Append('\n');
        }

        public virtual void header(Expression e)
        {
            Type t = e.GetType();
            // Nested classes print with their outer class, e.g. ValueComparison.ExecInt.
            line(t.DeclaringType != null ? t.DeclaringType.Name + "." + t.Name : t.Name);
        }

        public virtual void property(string name, string value)
        {
            depth++;
            line(name + "=" + value);
            depth--;
        }

        public virtual void child(string name, Expression e)
        {
            depth++;
            if (e == null)
                line(name + ": ()");
            else {
                line(name + ":");
                depth++;
                e.Dump(this);
                depth--;
            }
            depth--;
        }

        public virtual void children(Expression[] exprs)
        {
            if (exprs != null)
                for (int i = 0; i < exprs.Length; i++)
                    child("[" + i + "]", exprs[i]);
        }

        public override string ToString()
        {
            return text.ToString();
        }
    }
}
