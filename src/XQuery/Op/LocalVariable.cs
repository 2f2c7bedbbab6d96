using System.Qizx.Api;

namespace System.Qizx.XQuery.Op
{
    /// <summary>Declaration of a local variable and its slot in the evaluation context.</summary>
    public class LocalVariable
    {
        public QName name;
        public XQType type;
        public Expression decl;
        public int address;

        public LocalVariable(QName name, XQType type, Expression decl)
        {
            this.name = name;
            this.type = type;
            this.decl = decl;
        }

        public virtual void storageType(XQType type, ModuleContext context)
        {
            this.type = type;
        }
    }
}
