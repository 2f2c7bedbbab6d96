namespace System.Qizx.Api
{
    public enum XMLPullStreamEvent
    {
        Start, DocumentStart, DocumentEnd, ElementStart, ElementEnd, Text, Comment, ProcessingInstruction, Attribute, Namespace, End
    }

    /// <summary>Source of XML events read one by one with moveToNext().</summary>
    public interface XMLPullStream
    {
        /// <summary>Advances to the next event and returns it (End when finished).</summary>
        XMLPullStreamEvent moveToNext();
        /// <summary>Name of the current element, attribute, namespace (local name = prefix) or PI (local name = target).</summary>
        QName Name { get; }
        /// <summary>Value of the current text, comment, PI, attribute or namespace.</summary>
        string Value { get; }
        /// <summary>Attributes and namespaces of the current element (ElementStart).</summary>
        int AttributeCount { get; }
        QName GetAttributeName(int index);
        string GetAttributeValue(int index);
        int NamespaceCount { get; }
        string GetNamespacePrefix(int index);
        string GetNamespaceURI(int index);
    }
}
