/*
 * Kinds of data-model nodes, one for each XQuery node kind.
 */
namespace System.Qizx.Api
{
    public enum XdmNodeType
    {
        Document, Element, Attribute, Namespace, Text, Comment, ProcessingInstruction
    }
}
