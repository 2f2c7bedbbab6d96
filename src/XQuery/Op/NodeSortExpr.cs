/*
 * Buffers nodes, then sorts them by document order and drops duplicates so they can be read once
 * as a sequence. A Sequence is filled through the constructor and addNodes. sort must run before
 * Next, because Next reads the buffer as it stands.
 */
using System.Collections.Generic;
using System.Qizx.Xdm;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Op
{
    /// <summary>Node sorting: Sequence puts nodes in document order, without duplicates.</summary>
    [Serializable]
    public abstract class NodeSortExpr : Expression
    {
        /// <summary>A buffer of nodes; after sort() it iterates them in document order.</summary>
        public class Sequence : GenericValue
        {
            private BasicNode[] nodes;
            private int count;
            private int position;

            public Sequence(BasicNode[] nodes, int count)
            {
                // The buffer is a copy with room for at least four nodes, so small appends need
                // not resize at once; the caller's array is not kept.
                this.nodes = new BasicNode[Math.Max(count, 4)];
                Array.Copy(nodes, this.nodes, count);
                this.count = count;
            }

            public virtual void addNodes(BasicNode[] added, int addedCount)
            {
                // Grows to at least double the size: 4 slots holding 3 nodes, plus 5 added, become
                // 8.
                if (count + addedCount > nodes.Length)
                    Array.Resize(ref nodes, Math.Max(count + addedCount, 2 * nodes.Length));
                Array.Copy(added, 0, nodes, count, addedCount);
                count += addedCount;
            }

            public virtual void sort()
            {
                Array.Sort(nodes, 0, count, Comparer<BasicNode>.Create((a, b) => a.DocumentOrderCompareTo(b)));
                int kept = 0;
                // Duplicates are adjacent after sorting, so only the last kept node is compared:
                // [c, a, c, b] sorts to [a, b, c, c] and keeps [a, b, c].
                for (int i = 0; i < count; i++)
                    if (kept == 0 || nodes[i].DocumentOrderCompareTo(nodes[kept - 1]) != 0)
                        nodes[kept++] = nodes[i];
                count = kept;
                // Rewinds iteration so the sorted nodes are read from the start.
                position = 0;
            }

            public override bool Next()
            {
                if (position >= count)
                    return false;
                item = nodes[position++];
                return true;
            }

            public override XQValue BornAgain()
            {
                // Copies the current buffer and count into a new sequence positioned at the start;
                // if sort has not run, the copy is unsorted.
                return new Sequence(nodes, count);
            }
        }
    }
}
