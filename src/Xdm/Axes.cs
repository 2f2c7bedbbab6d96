/*
 * Implements each XPath axis as a NodeSequenceBase subclass built from an origin node and a node
 * filter. Each subclass supplies Step, which receives the node it returned last (or null on the
 * first call) and returns the next node along the axis, or null when the axis is done. The walks
 * use parent and sibling links and the shared NextInDoc, PrevInDoc, After, NextSib and PrevSib
 * helpers. BornAgain builds a fresh sequence over the same origin and filter, so it restarts from
 * the first node rather than the current position.
 */
using System.Qizx.XQuery;

namespace System.Qizx.Xdm
{
    // Axis iterators: forward axes in document order, reverse axes nearest node first.

    public class Children : NodeSequenceBase
    {
        public Children(XdmNode n, NodeFilter f) : base(n, f) { }
        /// <summary>
        /// The walk starts at the first child and then follows sibling links to the last child.
        /// </summary>
        protected override XdmNode Step(XdmNode p) { return p == null ? (XdmNode) origin.GetFirstChild() : (XdmNode) p.NextSibling; }
        public override XQValue BornAgain() { return new Children(origin, nodeFilter); }
    }

    public class Parent : NodeSequenceBase
    {
        public Parent(XdmNode n, NodeFilter f) : base(n, f) { }
        /// <summary>
        /// Yields at most one node, the parent, and the second call returns null; an origin with no
        /// parent gives an empty sequence.
        /// </summary>
        protected override XdmNode Step(XdmNode p) { return p == null ? origin._parent : null; }
        public override XQValue BornAgain() { return new Parent(origin, nodeFilter); }
    }

    public class Ancestors : NodeSequenceBase
    {
        public Ancestors(XdmNode n, NodeFilter f) : base(n, f) { }
        /// <summary>
        /// Each step moves one parent up from the last node, starting above the origin, until a
        /// node with no parent ends the walk.
        /// </summary>
        protected override XdmNode Step(XdmNode p) { return (p ?? origin)._parent; }
        public override XQValue BornAgain() { return new Ancestors(origin, nodeFilter); }
    }

    public class AncestorsOrSelf : NodeSequenceBase
    {
        public AncestorsOrSelf(XdmNode n, NodeFilter f) : base(n, f) { }
        /// <summary>
        /// Same walk as Ancestors, except that the origin itself comes first.
        /// </summary>
        protected override XdmNode Step(XdmNode p) { return p == null ? origin : p._parent; }
        public override XQValue BornAgain() { return new AncestorsOrSelf(origin, nodeFilter); }
    }

    /// <summary>Attribute axis (namespace nodes excluded).</summary>
    public class Attributes : NodeSequenceBase
    {
        public Attributes(XdmNode n, NodeFilter f) : base(n, f) { }
        protected override XdmNode Step(XdmNode p)
        {
            // Attributes share the _attributes chain with other node kinds, which the loop skips.
            // A non-element origin has no chain, so the axis is empty.
            XdmNode a = p == null ? (origin as XdmElement)?._attributes : p._nextSibling;
            while (a != null && a.NodeType != Api.XdmNodeType.Attribute)
                a = a._nextSibling;
            return a;
        }
        public override XQValue BornAgain() { return new Attributes(origin, nodeFilter); }
    }

    public class Descendants : NodeSequenceBase
    {
        public Descendants(XdmNode n, NodeFilter f) : base(n, f) { }
        /// <summary>
        /// Unlike DescendantsOrSelf, the origin is left out by starting at its first child; both
        /// pass origin to NextInDoc as its second argument, where Following passes null.
        /// </summary>
        protected override XdmNode Step(XdmNode p) { return p == null ? (XdmNode) origin.GetFirstChild() : NextInDoc(p, origin); }
        public override XQValue BornAgain() { return new Descendants(origin, nodeFilter); }
    }

    public class DescendantsOrSelf : NodeSequenceBase
    {
        public DescendantsOrSelf(XdmNode n, NodeFilter f) : base(n, f) { }
        protected override XdmNode Step(XdmNode p) { return p == null ? origin : NextInDoc(p, origin); }
        public override XQValue BornAgain() { return new DescendantsOrSelf(origin, nodeFilter); }
    }

    public class FollowingSiblings : NodeSequenceBase
    {
        public FollowingSiblings(XdmNode n, NodeFilter f) : base(n, f) { }
        protected override XdmNode Step(XdmNode p) { return NextSib(p ?? origin); }
        public override XQValue BornAgain() { return new FollowingSiblings(origin, nodeFilter); }
    }

    public class PrecedingSiblings : NodeSequenceBase
    {
        public PrecedingSiblings(XdmNode n, NodeFilter f) : base(n, f) { }
        protected override XdmNode Step(XdmNode p) { return PrevSib(p ?? origin); }
        public override XQValue BornAgain() { return new PrecedingSiblings(origin, nodeFilter); }
    }

    /// <summary>Nodes after the origin in document order, its descendants excluded.</summary>
    public class Following : NodeSequenceBase
    {
        public Following(XdmNode n, NodeFilter f) : base(n, f) { }
        protected override XdmNode Step(XdmNode p)
        {
            if (p != null)
                return NextInDoc(p, null);
            // For an attribute, the walk starts from NextInDoc of its parent element rather than
            // from After; an attribute with no parent yields nothing.
            return IsAttr(origin) ? (origin._parent == null ? null : NextInDoc(origin._parent, null)) : After(origin, null);
        }
        public override XQValue BornAgain() { return new Following(origin, nodeFilter); }
    }

    /// <summary>Nodes before the origin in document order, ancestors excluded, nearest first.</summary>
    public class Preceding : NodeSequenceBase
    {
        public Preceding(XdmNode n, NodeFilter f) : base(n, f) { }
        protected override XdmNode Step(XdmNode p)
        {
            XdmNode n = PrevInDoc(p ?? origin);
            // Stepping back in document order reaches the origin's ancestors. Any node that
            // contains the origin is passed over and the scan goes on before it.
            while (n != null && n.Contains(origin))
                n = PrevInDoc(n);
            return n;
        }
        public override XQValue BornAgain() { return new Preceding(origin, nodeFilter); }
    }

    /// <summary>Sequence over a chain of siblings starting at first.</summary>
    public class SSequence : NodeSequenceBase
    {
        /// <summary>
        /// With a null origin the first Step returns null, so this shared sequence is empty from
        /// the start.
        /// </summary>
        public static NodeSequenceBase emptySequence = new SSequence(null);

        public SSequence(XdmNode first) : base(first, null) { }
        protected override XdmNode Step(XdmNode p) { return p == null ? origin : (XdmNode) p.NextSibling; }
        public override XQValue BornAgain() { return new SSequence(origin); }
    }
}
