/*
 * Builds document nodes. EvalAsEvents wraps the events of the single content expression between a
 * document start and its matching end on any push stream. EvalAsNode drives that same method into
 * a CorePushBuilder created with the static base URI and returns the harvested node, so both paths
 * produce one event sequence.
 */
using System.Qizx.Xdm;
using System.Qizx.Api;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Op
{
    public class DocumentConstructor : NodeConstructor
    {
        public DocumentConstructor (Expression expr)
        {
            this.contents = new Expression[] { expr };
            this.type = XQType.DOCUMENT;
        }

        public override void Dump (ExprDisplay d)
        {
            d.header (this);
            d.children (contents);
        }

        public override BasicNode EvalAsNode (Focus focus, EvalContext context)
        {
            CorePushBuilder builder = new CorePushBuilder (context.StaticContext.BaseURI);
            EvalAsEvents (builder, focus, context);
            // harvest is called only after all events have been pushed, which completes the built
            // document.
            return builder.harvest ();
        }

        public override void EvalAsEvents (XMLPushStreamBase output, Focus focus, EvalContext context)
        {
            context.at (this);
            try {
                // The value returned by putDocumentStart decides the closing call: true leads to
                // putDocumentEnd, and false leads to noSpace.
                bool spaceNeeded = output.putDocumentStart ();
                for (int i = 0; i < this.contents.Length; i++) {
                    contents [i].EvalAsEvents (output, focus, context);
                }
                if (spaceNeeded)
                    output.putDocumentEnd ();
                else
                    output.noSpace ();
            } catch (DataModelException ex) {
                dmError (context, ex);
            }
        }
    }
}
