using System.Collections.Generic;
using System.Qizx.Api;
using System.Qizx.Api.FullText;

namespace System.Qizx.Queries.Iterators
{
    /// <summary>
    /// Shared logic of posting iterators. A leaf subclass positions itself on documents by
    /// overriding skipToDoc (calling changeDoc or noMoreDocs), and on word positions of the current
    /// document by overriding basicSkipToNode (seek to the first position &gt;= nodeId, from any
    /// current position, storing it in curNodeId). A leaf posting is one word: NodeEnd == NodeId.
    /// resetToNode(n) places the iterator just before n, so the next move finds the first position &gt;= n.
    /// </summary>
    public abstract class PostingIteratorBase : PostingIterator
    {
        protected internal int curDocId = -1;
        protected internal int curNodeId = -1;
        protected internal bool ordered;
        protected internal float weight = 1f;
        protected internal float weightNorm = 1f;
        protected internal float lastScore = -1f;
        protected internal ContainerIterator container;
        protected internal FullTextFactory scoringFactory;
        /// <summary>Extra conditions a match must meet (checkFilters); copied by copyFilters.</summary>
        protected internal List<Func<PostingIterator, bool>> filters;

        public virtual int DocId { get { return curDocId; } }
        public virtual int NodeId { get { return curNodeId; } }
        public virtual int NodeEnd { get { return NodeId; } }

        public abstract PostingIterator bornAgain();

        public virtual float Weight { get { return weight; } set { weight = value; } }

        public virtual void setOrdered(bool ordered)
        {
            this.ordered = ordered;
        }

        public virtual void addFilter(Func<PostingIterator, bool> filter)
        {
            if (filters == null)
                filters = new List<Func<PostingIterator, bool>>();
            filters.Add(filter);
        }

        protected internal bool checkFilters()
        {
            if (filters != null)
                foreach (Func<PostingIterator, bool> f in filters)
                    if (!f(this))
                        return false;
            return true;
        }

        protected internal PostingIterator copyFilters(PostingIteratorBase clone)
        {
            clone.filters = filters == null ? null : new List<Func<PostingIterator, bool>>(filters);
            clone.weight = weight;
            return clone;
        }

        /// <summary>Enters document docId, before its first position.</summary>
        protected internal void changeDoc(int docId)
        {
            curDocId = docId;
            curNodeId = -1;
        }

        protected internal bool noMoreDocs()
        {
            curDocId = PostingIterator_Fields.MAX_DOCID;
            curNodeId = PostingIterator_Fields.MAX_NODEID;
            return false;
        }

        /// <summary>Default: stays on the current document when it is at or past docId, else ends.</summary>
        public virtual bool skipToDoc(int docId)
        {
            if (curDocId >= docId && curDocId >= 0)
                return curDocId < PostingIterator_Fields.MAX_DOCID;
            return noMoreDocs();
        }

        public virtual void resetDoc()
        {
            curDocId = curNodeId = -1;
        }

        public virtual void resetToNode(int nodeId)
        {
            curNodeId = nodeId - 1;
        }

        /// <summary>Default: the current position if it is at or past nodeId and before limit.</summary>
        protected internal virtual bool basicSkipToNode(int nodeId, int limit)
        {
            return curNodeId >= nodeId && curNodeId < limit;
        }

        // first position >= nodeId, before limit, accepted by the filters
        private bool seek(int nodeId, int limit)
        {
            if (!basicSkipToNode(nodeId, limit) || curNodeId >= limit)
                return false;
            while (!checkFilters())
                if (!basicSkipToNode(curNodeId + 1, limit) || curNodeId >= limit)
                    return false;
            return true;
        }

        /// <summary>Forward only: stays if already at or past nodeId.</summary>
        public virtual bool skipToNode(int nodeId, int limit)
        {
            if (curNodeId >= nodeId)
                return curNodeId < limit;
            return seek(nodeId, limit);
        }

        public virtual bool goNextNode(int limit)
        {
            return curNodeId < PostingIterator_Fields.MAX_NODEID && seek(curNodeId + 1, limit);
        }

        public virtual bool nextBefore(int rangeEnd)
        {
            return goNextNode(rangeEnd);
        }

        /// <summary>First position in [rangeStart, rangeEnd), searched from rangeStart.</summary>
        public virtual bool inRange(int rangeStart, int rangeEnd)
        {
            return seek(rangeStart, rangeEnd);
        }

        /// <summary>start: posting is the first position of the range; else the last one (boundary = range end, exclusive).</summary>
        public virtual bool checkBoundary(int posting, int boundary, bool start)
        {
            return start ? posting == boundary : posting == boundary - 1;
        }

        /// <summary>posting1 must not follow posting2; their distance in words lies in [min, max] (a negative bound is unset).</summary>
        public virtual bool checkWordDistance(int posting1, int posting2, int min, int max)
        {
            int d = posting2 - posting1;
            return d >= 0 && (min < 0 || d >= min) && (max < 0 || d <= max);
        }

        public virtual void initContainer(ContainerIterator container, FullTextFactory scoringFactory)
        {
            this.container = container;
            this.scoringFactory = scoringFactory;
        }

        /// <summary>A leaf's weight, normalised by its parent.</summary>
        public virtual float computeWeighting(Scorer scorer)
        {
            weightNorm = scorer.normAll(new float[] { weight });
            return weight / weightNorm;
        }

        public virtual float computeScore(Scorer scorer)
        {
            lastScore = weight * weightNorm * scorer.scoreAll(new float[] { curDocId < PostingIterator_Fields.MAX_DOCID && curNodeId >= 0 ? 1f : 0f });
            return lastScore;
        }

        /// <summary>Score last computed for the current match, -1 if none.</summary>
        public virtual double getFulltextScore(Node node)
        {
            return lastScore;
        }
    }
}
