/*
 * Describes a function signature and creates the Call that evaluates it. fn builds prototypes in
 * the XPath functions namespace and xs builds them in the XQType.XSD namespace. Chained arg calls
 * set the arity, and newInstance instantiates execClass and binds it to the arguments.
 */
using System.Qizx.Api;
using System.Qizx.Xdm;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery.Fn
{
    /// <summary>Signature of a function: name, parameters, return type and the Call class that evaluates it.</summary>
    [Serializable]
    public class Prototype
    {
        private const string FN_NS = "http://www.w3.org/2005/xpath-functions";

        public QName name;
        public XQType returnType;
        public Type execClass;
        private int argCount;

        public Prototype(QName name, XQType returnType, Type execClass)
        {
            this.name = name;
            this.returnType = returnType;
            this.execClass = execClass;
        }

        public static Prototype fn(string name, XQType returnType, Type execClass)
        {
            return new Prototype(IQName.GetQName(FN_NS, name), returnType, execClass);
        }

        public static Prototype xs(string name, XQType returnType, Type execClass)
        {
            return new Prototype(IQName.GetQName(XQType.XSD, name), returnType, execClass);
        }

        public virtual Prototype arg(string name, XQType type)
        {
            // Only the count is kept; the parameter name and type are not stored. Returning this
            // lets arg calls chain.
            argCount++;
            return this;
        }

        public virtual int arity
        {
            get { return argCount; }
        }

        /// <summary>Creates an instance of the Call class bound to the arguments.</summary>
        public virtual Function.Call newInstance(Expression[] args)
        {
            // The true flag allows a non-public parameterless constructor. execClass must derive
            // from Function.Call, or the cast fails.
            Function.Call call = (Function.Call) Activator.CreateInstance(execClass, true);
            call.init(this, args);
            return call;
        }
    }
}
