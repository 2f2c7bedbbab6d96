using System.Collections.Generic;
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
        private const string XS_NS = "http://www.w3.org/2001/XMLSchema";

        public QName name;
        public XQType returnType;
        public Type execClass;
        private readonly List<XQType> argTypes = new List<XQType>();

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
            return new Prototype(IQName.GetQName(XS_NS, name), returnType, execClass);
        }

        public virtual Prototype arg(string name, XQType type)
        {
            argTypes.Add(type);
            return this;
        }

        public virtual int arity
        {
            get { return argTypes.Count; }
        }

        /// <summary>Creates an instance of the Call class bound to the arguments.</summary>
        public virtual Function.Call newInstance(Expression[] args)
        {
            Function.Call call = (Function.Call) Activator.CreateInstance(execClass, true);
            call.init(this, args);
            return call;
        }
    }
}
