/*
 * Generic wrappers fetch a type's custom attributes of one attribute class, either every match as
 * a typed array or just the first, optionally searching inherited ones.
 */
using System;
using System.Reflection;

namespace System.Reflection
{
    public static class TypeExtensions
    {
        public static TAttr[] GetCustomAttributes<TAttr>( this Type type, bool inherit ) where TAttr : Attribute
        {
            return ( TAttr[] ) type.GetCustomAttributes ( typeof ( TAttr ), inherit );
        }

        public static TAttr GetCustomAttribute<TAttr> ( this Type type, bool inherit ) where TAttr : Attribute
        {
            TAttr[] attributes = GetCustomAttributes<TAttr> ( type, inherit );
            // With several matches the first array element wins, and with none the method returns
            // null.
            if ( attributes != null && attributes.Length > 0 )
                return attributes[0];
            return null;
        }
    }
}
