using System;

namespace System.Qizx.Util.Basic
{
    /// <summary>Checks that an API object is one of this implementation.</summary>
    public class Check
    {
        public static void implementation(object o, Type impl, Type api)
        {
            if (!impl.IsInstanceOfType(o))
                throw new ArgumentException((o == null ? "null" : o.GetType().Name)
                    + " is not an implementation of " + api.Name + " (expected " + impl.Name + ")");
        }
    }
}
