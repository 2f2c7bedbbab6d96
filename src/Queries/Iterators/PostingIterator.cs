using System.Qizx.Api;
using System.Qizx.Api.FullText;

namespace System.Qizx.Queries.Iterators
{
    /// <summary>
    /// Iterator over postings (document id, node id = word position). Node ranges are half-open:
    /// a range [rangeStart, rangeEnd) holds the positions p with rangeStart &lt;= p &lt; rangeEnd.
    /// </summary>
    public interface PostingIterator
    {
        int DocId { get; }
        int NodeId { get; }
        int NodeEnd { get; }
        PostingIterator bornAgain();
        bool skipToDoc(int docId);
        void resetDoc();
        void resetToNode(int nodeId);
        bool skipToNode(int nodeId, int limit);
        bool goNextNode(int limit);
        bool nextBefore(int rangeEnd);
        bool inRange(int rangeStart, int rangeEnd);
        bool checkBoundary(int posting, int boundary, bool start);
        bool checkWordDistance(int posting1, int posting2, int min, int max);
        void initContainer(ContainerIterator container, FullTextFactory scoringFactory);
        float computeWeighting(Scorer scorer);
        float computeScore(Scorer scorer);
        double getFulltextScore(Node node);
    }

    /// <summary>Iterator over the containers (e.g. elements) in which postings are searched.</summary>
    public interface ContainerIterator
    {
    }

    public static class PostingIterator_Fields
    {
        /// <summary>Larger than any document id: the iterator is exhausted.</summary>
        public const int MAX_DOCID = int.MaxValue;
        /// <summary>Larger than any node id.</summary>
        public const int MAX_NODEID = int.MaxValue;
    }
}
