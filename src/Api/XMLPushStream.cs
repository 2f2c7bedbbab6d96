namespace System.Qizx.Api
{
    /// <summary>Receiver of XML events.</summary>
    public interface XMLPushStream
    {
        /// <summary>Emits the events of a node and its content; copyNsMode 0 copies namespace nodes.</summary>
        void putNodeCopy(Node node, int copyNsMode);
    }
}
