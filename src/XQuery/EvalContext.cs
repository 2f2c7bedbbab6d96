/*
 * Carries the dynamic state of an evaluation: the implicit timezone, the expression being
 * evaluated, local variable slots and a lazily created update list. Callers record the current
 * expression with at. The error methods update it before throwing, so the failing expression stays
 * recorded.
 */
using System.Qizx.Api;
using System.Qizx.XQuery.Op;

namespace System.Qizx.XQuery
{
    /// <summary>Dynamic context of an evaluation. Every error method throws.</summary>
    public class EvalContext : BasicCompContext
    {
        private Expression current;
        private XQValue[] locals = new XQValue[8];
        private UpdateList updates;

        /// <summary>
        /// The offset is read once, at construction, from the local time zone in whole minutes;
        /// UTC+2 gives 120.
        /// </summary>
        public EvalContext()
            : this((int) TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes)
        {
        }

        /// <summary>Default collation: codepoint order.</summary>
        public EvalContext(int implicitTimezoneMinutes) : base(null, implicitTimezoneMinutes)
        {
        }

        public virtual BasicStaticContext StaticContext { get; } = new BasicStaticContext();

        public virtual UpdateList UpdateList
        {
            // The list is created on first use, and later calls return the same list.
            get { return updates ?? (updates = new UpdateList()); }
        }

        public virtual void at(Expression expr)
        {
            current = expr;
        }

        public virtual void error(string errorCode, Expression origin, string message)
        {
            if (origin != null)
                current = origin;
            // A null code is replaced by FOER0000.
            throw new EvaluationException(errorCode ?? "FOER0000", message);
        }

        public virtual void error(Expression origin, XQTypeException error)
        {
            if (origin != null)
                current = origin;
            throw error;
        }

        public virtual void incompatibleType(int argRank, string expected, Expression origin)
        {
            error("XPTY0004", origin, "incompatible type for item " + argRank
                  + " of argument sequence, expecting " + expected);
        }

        public virtual void invalidArgType(Expression origin, int argRank, XQItemType type, string expected)
        {
            error("XPTY0004", origin, "invalid type " + type + " for argument " + argRank
                  + (expected == null ? "" : ", expecting " + expected));
        }

        public virtual void badTypeForArg(XQItemType type, Expression origin, int argRank, string expected)
        {
            // Only reorders the arguments for invalidArgType.
            invalidArgType(origin, argRank, type, expected);
        }

        public virtual void storeLocal(int address, XQValue value, bool flag, object extra)
        {
            // The array grows to twice its length, or to just past the address if that is larger.
            // Length 8 with address 20 gives 21 slots, while address 9 gives 16.
            if (address >= locals.Length)
                Array.Resize(ref locals, Math.Max(address + 1, 2 * locals.Length));
            locals[address] = value;
        }
    }
}
