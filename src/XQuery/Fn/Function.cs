/*
 * Describes a function by its prototypes and evaluates each call through a Call subclass. newCall
 * picks the prototype whose arity matches the argument count, and that prototype creates the Call
 * and binds it with init. Typed Call subclasses implement one evalAs method and wrap its result as
 * a sequence in eval; where the result is optional, they map EmptyException or a null string to
 * the empty sequence. Call also resolves collation arguments to a CompareInfo.
 */
using System.Globalization;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Impl;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery.Fn
{
    /// <summary>
    /// A function: its prototypes, and the Call classes that evaluate one call.
    /// </summary>
    [Serializable]
    public abstract class Function
    {
        public abstract Prototype[] Protos { get; }

        /// <summary>Creates a call with the prototype whose arity matches the arguments.</summary>
        public virtual Call newCall(Expression[] args)
        {
            // The first prototype in Protos with the right arity wins; later ones with the same
            // arity are never chosen.
            foreach (Prototype proto in Protos)
                if (proto.arity == args.Length)
                    return proto.newInstance(args);
            throw new Api.EvaluationException("XPST0017", "no prototype of " + GetType().Name
                                              + " with " + args.Length + " arguments");
        }

        [Serializable]
        public abstract class Call : Expression
        {
            public const string ERR_ARGTYPE = "XPTY0004";
            public const string ERRC_BADTYPE = "XPTY0004";
            private const string CODEPOINT_COLLATION =
                "http://www.w3.org/2005/xpath-functions/collation/codepoint";

            public Expression[] args;
            protected internal Prototype prototype;

            /// <summary>
            /// Prototype.newInstance calls this right after creating the call. type takes the
            /// prototype's return type, so the call's static type is set before evaluation.
            /// </summary>
            internal void init(Prototype proto, Expression[] arguments)
            {
                prototype = proto;
                args = arguments;
                type = proto.returnType;
            }

            public override Expression Child(int rank)
            {
                // A rank past the arguments, or a missing argument array, gives null.
                return args != null && rank < args.Length ? args[rank] : null;
            }

            public override Expression StaticCheck(ModuleContext context, int flags)
            {
                // Each argument is replaced by the expression its check returns, which may differ
                // from the original.
                for (int i = 0; i < args.Length; i++)
                    args[i] = context.staticCheck(args[i], 0);
                return this;
            }

            public override void Dump(ExprDisplay d)
            {
                d.header(this);
                if (prototype != null)
                    d.property("function", prototype.name.Name);
                for (int i = 0; args != null && i < args.Length; i++)
                    d.child("arg" + i, args[i]);
            }

            /// <summary>
            /// Collator named by the optional argument: null argument = default collation,
            /// codepoint URI = null (ordinal), else a culture name taken from the 'lang'
            /// parameter or the last path segment.
            /// </summary>
            protected CompareInfo getCollator(Expression collationArg, Focus focus, EvalContext context)
            {
                if (collationArg == null)
                    return context.getCollator();
                // An empty result becomes "", which yields no culture name and ends in the
                // FOCH0002 error below.
                string uri = collationArg.evalAsOptString(focus, context) ?? "";
                if (uri == CODEPOINT_COLLATION)
                    return null;
                string name = uri;
                // A "lang=" parameter takes precedence: "...?lang=fr;x=1" gives "fr". Without it,
                // the text after the last '/' is used, and text with no '/' is taken whole.
                int q = uri.IndexOf("lang=", StringComparison.Ordinal);
                if (q >= 0)
                    name = uri.Substring(q + 5).Split('&', ';')[0];
                else if (uri.IndexOf('/') >= 0)
                    name = uri.Substring(uri.LastIndexOf('/') + 1);
                // Only predefined culture names are accepted. An unknown name throws
                // CultureNotFoundException and falls through to the error.
                try {
                    if (name.Length > 0)
                        return CultureInfo.GetCultureInfo(name, true).CompareInfo;
                } catch (CultureNotFoundException) {
                }
                // EvalContext.error throws, so the return below is reached only if an override
                // returns.
                context.error("FOCH0002", this, "unknown collation " + uri);
                return null;
            }
        }

        [Serializable]
        public abstract class BoolCall : Call
        {
            public abstract override bool evalAsBoolean(Focus focus, EvalContext context);

            public override XQValue eval(Focus focus, EvalContext context)
            {
                try {
                    // An EmptyException from evalAsBoolean means an empty operand and gives the
                    // empty sequence here.
                    return new SingleBoolean(evalAsBoolean(focus, context));
                } catch (EmptyException) {
                    return XQValues.Empty;
                }
            }

            public override bool evalEffectiveBooleanValue(Focus focus, EvalContext context)
            {
                try {
                    return evalAsBoolean(focus, context);
                } catch (EmptyException) {
                    // In a boolean context the same empty case counts as false.
                    return false;
                }
            }
        }

        [Serializable]
        public abstract class OptStringCall : Call
        {
            public abstract override string evalAsOptString(Focus focus, EvalContext context);

            public override XQValue eval(Focus focus, EvalContext context)
            {
                string s = evalAsOptString(focus, context);
                // A null string stands for the empty sequence.
                return s == null ? XQValues.Empty : new SingleString(s);
            }
        }

        [Serializable]
        public abstract class IntegerCall : Call
        {
            public abstract override long evalAsInteger(Focus focus, EvalContext context);

            public override XQValue eval(Focus focus, EvalContext context)
            {
                // There is no empty case here, so any EmptyException propagates to the caller.
                return new SingleInteger(evalAsInteger(focus, context));
            }
        }

        [Serializable]
        public abstract class OptIntegerCall : Call
        {
            public abstract override long evalAsOptInteger(Focus focus, EvalContext context);

            public override XQValue eval(Focus focus, EvalContext context)
            {
                try {
                    // An empty result, signaled by EmptyException, becomes the empty sequence.
                    return new SingleInteger(evalAsOptInteger(focus, context));
                } catch (EmptyException) {
                    return XQValues.Empty;
                }
            }
        }

        [Serializable]
        public abstract class OptDoubleCall : Call
        {
            public abstract override double evalAsOptDouble(Focus focus, EvalContext context);

            public override XQValue eval(Focus focus, EvalContext context)
            {
                try {
                    // As in the integer form, an EmptyException gives the empty sequence.
                    return new SingleDouble(evalAsOptDouble(focus, context));
                } catch (EmptyException) {
                    return XQValues.Empty;
                }
            }
        }

        /// <summary>Numeric operation whose subclasses override eval.</summary>
        [Serializable]
        public abstract class NumericCall : Call
        {
            /// <summary>
            /// No wrapping is supplied here; each subclass builds its result value itself.
            /// </summary>
            public abstract override XQValue eval(Focus focus, EvalContext context);
        }
    }
}
