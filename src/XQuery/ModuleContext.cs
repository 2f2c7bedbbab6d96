/*
 * Runs static checks on expressions and hands out local variable addresses in stack order.
 */
using System.Qizx.Api;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery
{
    /// <summary>Static analysis context: checks expressions and allocates local variables.</summary>
    public class ModuleContext
    {
        private LocalVariable lastLocal;

        public virtual Expression staticCheck(Expression expr, int flags)
        {
            // A null expression stays null; otherwise the checked replacement is returned.
            return expr == null ? null : expr.StaticCheck(this, flags);
        }

        public virtual LocalVariable defineLocalVariable(QName name, XQType type, Expression decl)
        {
            LocalVariable v = new LocalVariable(name, type, decl);
            // Addresses follow the latest variable: the first gets 0, and each next one gets its
            // predecessor's address plus one.
            v.address = lastLocal == null ? 0 : lastLocal.address + 1;
            lastLocal = v;
            return v;
        }

        public virtual LocalVariable latestLocalVariable()
        {
            return lastLocal;
        }

        public virtual void popLocalVariables(LocalVariable mark)
        {
            // Restores a mark taken with latestLocalVariable, so later definitions reuse the freed
            // addresses. With the mark at address 2, defining two variables (3 and 4) and then
            // popping makes the next one get 3 again; a null mark restarts at 0.
            lastLocal = mark;
        }
    }
}
