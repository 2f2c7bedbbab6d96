/*
 * Implements try/catch: eval drains the guarded expression and, on an EvaluationException, picks
 * the first Catch whose name tests accept the error code, rethrowing if none does. The chosen
 * clause runs with a local variable holding an element named by the error code, whose text is the
 * error message. StaticCheck must run before eval, because it declares that variable and fills
 * each clause's handler, falling back to the shared handler for clauses with none.
 */
using System;

// internal use
using System.Qizx.Api;
using System.Qizx.XQuery.Dt;
using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Op
{
    /// <summary>
    /// 'try' evaluation.
    /// </summary>
    public class TryCatchExpr : Expression
    {
        internal Expression caught;

        protected Catch[] catches;
        internal Expression handler;
        internal QName errVar;
        internal LocalVariable varDecl;

        public TryCatchExpr(Expression caught, QName errVar, Expression handler)
        {
            this.caught = caught;
            // A single catch-all clause with a null handler; StaticCheck later gives it the shared
            // handler.
            this.catches = new Catch[]{new Catch(null)};
            this.handler = handler;
            this.errVar = errVar;
        }

        public TryCatchExpr(Expression caught, Catch handler)
        {
            this.caught = caught;
            this.catches = new Catch[]{ handler };
        }

        public class Catch : Expression {
            public BaseNodeFilter[] names;
            public QName codeVarName;
            public LocalVariable codeVar;
            public QName descVarName;
            public LocalVariable descVar;
            public QName valueVarName;
            public LocalVariable valueVar;
            public Expression handler;

            public Catch(BaseNodeFilter test) {
                if(test != null)
                    this.names = new BaseNodeFilter[] {test};
            }

            public void addTest(BaseNodeFilter test) {
                BaseNodeFilter[] temp = this.names;
                this.names = new BaseNodeFilter[temp.Length+1];
                Array.Copy(temp, 0, this.names, 0, temp.Length);
                this.names[temp.Length] = test;
            }
            
            public override Expression Child(int rank) { return rank == 0 ? handler : null; }

            /// <summary>
            /// With no name tests the clause catches every code; otherwise any test accepting the
            /// code as an element name suffices.
            /// </summary>
            public bool catches(QName errorCode)
            {
                if(names == null)
                    return true;
                int i = names.Length;
                while(--i >= 0)
                    if(names[i].Accepts(XdmNodeType.Element, errorCode))
                        return true;
                return false;
            }
        }
            

        public override Expression Child(int rank)
        {
            switch (rank)
            {
                case 0:
                    return caught;
                case 1:
                    return handler;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Clauses are appended, and eval picks the first match in array order, so earlier clauses
        /// win.
        /// </summary>
        public void addCatch(Catch handler)
        {
            Catch[] temp = this.catches;
            this.catches = new Catch[temp.Length+1];
            Array.Copy(temp, 0, this.catches, 0, temp.Length);
            this.catches[temp.Length] = handler;
        }

        public override void Dump(ExprDisplay d)
        {
            d.header (this);
            d.child ("caught", caught);
            d.child ("handler", handler);
        }

        public override Expression StaticCheck(ModuleContext context, int flags)
        {
            // caught is checked before the error variable is declared, so the variable is out of
            // scope there; it is defined before the handlers so they can use it, and popped
            // afterwards.
            caught = context.staticCheck(caught, 0);
            this.type = caught.getType();
            LocalVariable letStackPtr = context.latestLocalVariable();
            varDecl = context.defineLocalVariable(errVar,  XQType.STRING, this);
            varDecl.storageType(XQType.STRING, context);
            handler = context.staticCheck(handler, 0);
            foreach (Catch c in catches) {
                c.handler = c.handler == null ? handler : context.staticCheck(c.handler, 0);
                // The expression's static type is the union of the guarded type and every clause
                // handler's type.
                this.type = type.unionWith(c.handler.getType(), true);
            }
            context.popLocalVariables(letStackPtr);
            return this;
        }

        public override XQValue eval(Focus focus, EvalContext context)
        {
            context.at(this);
            try
            {
                XQValue results = caught.eval(focus, context);

                // Results are buffered inside the try, so errors raised lazily during iteration
                // are caught here rather than later by the consumer.
                ArraySequence firsts = new ArraySequence(4, results);
                while(results.Next())
                    firsts.addItem(results.Item);
                return firsts;
            }
            catch(EvaluationException e)
            {
                CorePushBuilder builder = new CorePushBuilder("");
                QName errCode = IQName.GetQName(e.getErrorCode());
                Catch clause = Array.Find(catches, c => c.catches(errCode));
                if (clause == null)
                    throw;
                // Failures while writing the error element are ignored; the harvested node is
                // stored regardless.
                try
                {
                    builder.putElementStart(errCode);
                    builder.putText(e.Message);
                    builder.putElementEnd(errCode);
                }
                catch(QizxException)
                {
                }
                context.storeLocal(this.varDecl.address, new SingleNode(builder.harvest()), false, null);
                // The handler's result becomes the result of the whole expression.
                return clause.handler.eval(focus, context);
            }
        }
    }
}
