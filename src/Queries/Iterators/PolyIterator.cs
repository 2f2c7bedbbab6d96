using System.Collections;
using System.Qizx.Api.FullText;

using System;

namespace System.Qizx.Queries.Iterators
{
	/// <summary>
	/// Base for iterators that combine several child posting iterators. NodeId is the start of the
	/// combined match and NodeEnd is its end, both set by subclasses once all children are
	/// positioned.
	/// </summary>
	public abstract class PolyIterator : PostingIteratorBase
	{
		protected internal PostingIterator[] iterators;
		protected internal PolyIterator.Constraints constraints;
		protected internal int currentResetPos;
		protected internal int matchEnd;
		protected internal float[] subScores;
		
		public override int NodeId
		{
			get
			{
				return curNodeId;
				
			}
			
		}
		public override int NodeEnd
		{
			get
			{
				return matchEnd;
				
			}
			
		}
		/// <summary>
		/// The Constraints object is created on first use. A window above zero limits the whole
		/// match from first start to last end; a value of zero or less leaves it unchecked.
		/// </summary>
		public virtual int WindowConstraint
		{
			set
			{
				if (constraints == null)
					constraints = new PolyIterator.Constraints();
				constraints.window = value;
			}
			
		}
		public virtual int ContentConstraint
		{
			set
			{
				if (constraints == null)
					constraints = new PolyIterator.Constraints();
				constraints.content = value;
			}
			
		}
		
		/// <summary>
		/// The ordered copy is allocated once and reused, but it is re-sorted on every access
		/// because children move between calls. Take it once per check. Array.Sort is unstable, so
		/// children at equal positions have no fixed relative order.
		/// </summary>
		protected internal virtual PostingIterator[] ChildrenInOrder
		{
			get
			{
                if (orderedChildren == null)
                {
				    orderedChildren = new PostingIterator[iterators.Length];
				    int i = iterators.Length;
				    while (--i >= 0)
					    orderedChildren[i] = iterators[i];
                }
				Array.Sort(orderedChildren, iteratorCompar);
				return orderedChildren;
			}
			
		}
        public static System.Collections.IComparer iteratorCompar;
		private Qizx.Queries.Iterators.PostingIterator[] orderedChildren = null;

        static PolyIterator()
        {
            iteratorCompar = new NodeIdComparer();
        }

        /// <summary>
        /// Orders children by their current NodeId, ascending.
        /// </summary>
        internal class NodeIdComparer : System.Collections.IComparer
        {
            public virtual int Compare(System.Object o1, System.Object o2)
            {
                PostingIterator iter1 = (PostingIterator)o1;
                PostingIterator iter2 = (PostingIterator)o2;
                return iter1.NodeId - iter2.NodeId;
            }
        }
		
		public PolyIterator(PostingIterator[] iters):base()
		{
			iterators = iters;
		}
		
		/// <summary>
		/// Builds one bornAgain clone per child of this iterator, in the same order.
		/// </summary>
		protected internal virtual PostingIterator[] copy(PostingIterator[] preds)
		{
			PostingIterator[] cl = new PostingIterator[this.iterators.Length];
			for (int k = 0; k < cl.Length; k++)
			{
				cl[k] = iterators[k].bornAgain();
			}
			return cl;
		}
		
		/// <summary>
		/// The clone shares the same Constraints instance rather than a copy, so later constraint
		/// setters on either iterator affect both.
		/// </summary>
		protected internal virtual PostingIterator copyConstraints(PolyIterator clone)
		{
			clone.constraints = constraints;
			clone.setOrdered(ordered);
			return copyFilters(clone);
		}
		
		public override void  resetToNode(int nodeId)
		{
			for (int k = 0, nb = iterators.Length; k < nb; k++)
			{                
                iterators[k].resetToNode(nodeId);
			}
		}
		
		public override void  resetDoc()
		{
			curDocId = curNodeId = - 1;
			for (int ki = 0, nb = iterators.Length; ki < nb; ki++)
			{
				iterators[ki].resetDoc();
			}
		}
		
		/// <summary>
		/// Leapfrog search: every child skips to the candidate document. If all land on the same
		/// one, that document matches. Otherwise no document before the largest one reached can
		/// hold all children, so the search retries from there. For example, children landing on 5,
		/// 7 and 7 retry from 7. One exhausted child ends the whole iterator.
		/// </summary>
		public override bool skipToDoc(int docId)
		{
			while (true)
			{
				// The extremes are chosen so that the first child sets both min and max.
				int min = Qizx.Queries.Iterators.PostingIterator_Fields.MAX_DOCID;
				int max = 0;
				int ki = iterators.Length;
				while (--ki >= 0)
				{
					if (!iterators[ki].skipToDoc(docId))
						return noMoreDocs();
					int idoc = iterators[ki].DocId;
					if (idoc > max)
						max = idoc;
					if (idoc < min)
						min = idoc;
				}
				if (max == min)
				{
					changeDoc(min);
					return true;
				}
				docId = max;
			}
		}
		
		/// <summary>
		/// Returns the first non-negative score in child order. -1 means no child scored the node.
		/// </summary>
		public override double getFulltextScore(System.Qizx.Api.Node node)
		{
			for (int i = 0; i < iterators.Length; i++)
			{
				double s = iterators[i].getFulltextScore(node);
				if (s >= 0.0)
					return s;
			}
			return - 1.0;
		}
		
		public virtual void  setDistanceConstraint(int min, int max)
		{
			if (constraints == null)
				constraints = new PolyIterator.Constraints();
			constraints.minDistance = min;
			constraints.maxDistance = max;
		}
		
		/// <summary>
		/// posting1 must come before posting2. Children share the same word positions, so the first
		/// child answers for all of them.
		/// </summary>
		public override bool checkWordDistance(int posting1, int posting2, int min, int max)
		{
			// post1 must be anterior to post2
			return iterators[0].checkWordDistance(posting1, posting2, min, max);
		}
		
		/// <summary>
		/// The start boundary is tested on the child that currently comes first, and the end
		/// boundary on the one that comes last.
		/// </summary>
		public override bool checkBoundary(int posting, int boundary, bool start)
		{
			PostingIterator[] co = ChildrenInOrder;
			if (start)
				return co[0].checkBoundary(posting, boundary, start);
			else
				return co[co.Length - 1].checkBoundary(posting, boundary, start);
		}
		
		public override void  initContainer(ContainerIterator container, FullTextFactory scoringFactory)
		{
			base.initContainer(container, scoringFactory);
			for (int i = 0, nb = iterators.Length; i < nb; i++)
				iterators[i].initContainer(container, scoringFactory);
		}
		
		/// <summary> check scope, distance and boundary constraints on if there are such constraints.
		/// In some case, the result will be fairly static, for instance when
		/// ftOrdered is true and we have constraints (different combinations of
		/// window, distance and scope)
		/// 
		/// </summary>
		/// <returns> true if ok
		/// </returns>
		protected internal virtual bool checkFTConstraints(int rangeStart, int rangeEnd)
		{
			// With no constraints set, every candidate passes.
			if (constraints == null)
				return true;
			
			PostingIterator[] childrenInOrder = ChildrenInOrder;
			
			// With no children there is nothing to match.
			if (childrenInOrder.Length == 0)
				return false;
            
			PostingIterator first = childrenInOrder[0];
			PostingIterator last = childrenInOrder[childrenInOrder.Length - 1];
			
			// number of words constraint:
			if (constraints.window > 0)
			{
				// The maximum distance is window - 1, so a window of 3 accepts first start and
				// last end at most 2 apart.
				if (!first.checkWordDistance(first.NodeId, last.NodeEnd, 0, constraints.window - 1))
					return false;
			}
			
			// distance between preds:
			if (constraints.minDistance >= 0 || constraints.maxDistance >= 0)
			{
				// Note: ok to do this test when all predicates are occurrences
				// because this happens only when fastPhrase is false
				
				for (int i = 0; i < childrenInOrder.Length - 1; i++)
				{
					// Each gap runs from the end of one child to the position just before the next
					// child starts.
					if (!childrenInOrder[i].checkWordDistance(childrenInOrder[i].NodeEnd, childrenInOrder[i + 1].NodeId - 1, constraints.minDistance, constraints.maxDistance))
						return false;
				}
			}
			
			// Scope predicate :
			if (constraints.content != 0)
			{
				// 1 checks the start against rangeStart, 2 checks the last end against rangeEnd,
				// and 3 checks both. Any other non-zero value imposes nothing.
				switch (constraints.content)
				{
					
					case 1: 
						if (!first.checkBoundary(first.NodeId, rangeStart,true))
							return false;
						break;
					
					case 2: 
						if (!first.checkBoundary(last.NodeEnd,rangeEnd,false))
							return false;
						break;
					
					case 3: 
						if (!first.checkBoundary(first.NodeId,rangeStart,true) ||
                            !first.checkBoundary(last.NodeEnd,rangeEnd,false))
							return false;
						break;
					}
			}
			
			return true;
		}
		
		/// <summary>
		/// -1 means a bound is unset, and content 0 means no boundary check.
		/// </summary>
		protected internal class Constraints
		{
			internal int content;
			internal int minDistance = - 1; // not set
			internal int maxDistance = - 1; // not set
			internal int window = - 1; // not set: any # words
            public Constraints()
			{
			}
		}
	}
	
	/// <summary> Iterator that matches when all of its child iterators match.
	/// optimized for a child that matches most frequently.
	/// </summary>
	public class AllIterator:PolyIterator
	{
		
		/// <summary>
		/// The child advanced first by nextBefore: the first child in phrase mode, otherwise the
		/// last child.
		/// </summary>
		protected internal PostingIterator fastest;
		// fast navigation:
		protected internal bool fastPhrase;
		// true if the children are ordered and the resulting constraints are
		// equivalent to a phrase (minDist=0, maxDist=0)
		protected internal bool fastInit;
		/// <summary>
		/// When ordered, the declared child order is the match order, so no sorting is needed.
		/// </summary>
		protected internal override PostingIterator[] ChildrenInOrder
		{
			get
			{
				if (ordered)
					return iterators;
				else
					return base.ChildrenInOrder;
			}
			
		}
		
		public AllIterator(PostingIterator[] iterators):base(iterators)
		{
		}
		
		public override PostingIterator bornAgain()
		{
			return copyConstraints(new AllIterator(copy(iterators)));
		}
		
		/// <summary>
		/// Computed lazily because order and constraints are set after construction. It runs only
		/// once, so changes to them after the first inRange, resetToNode or nextBefore call do not
		/// affect fastPhrase or fastest.
		/// </summary>
		private void  init()
		{
			if (!fastInit)
			{
				fastInit = true;
				fastPhrase = (ordered && (constraints != null) && ((constraints.window > 0) || (constraints.maxDistance == 0)));
                fastest = fastPhrase ? iterators[0] : iterators[iterators.Length - 1];
			}
		}
		
		protected internal override bool basicSkipToNode(int nodeId, int limit)
		{
			return inRange(nodeId, limit);
		}
		
		public override void  resetToNode(int nodeId)
		{
			init();
			base.resetToNode(nodeId);
			// Kept as the lower bound for later constraint checks and for restarting unordered
			// children in moveOtherIters.
			currentResetPos = nodeId;
		}
		
		public override bool inRange(int rangeStart, int rangeEnd)
		{
			init();
			currentResetPos = rangeStart;
			// An empty child list never matches.
			if (iterators.Length == 0)
				return false;
			else if (fastPhrase)
				return phraseInRange(rangeStart, rangeEnd);

			// When ordered, each child searches from the previous child's position, which keeps
			// the matches in order. When unordered, every child starts at rangeStart.
			int del = rangeStart;
			for (int k = 0, nb = iterators.Length; k < nb; k++)
			{
				if (!iterators[k].inRange(del, rangeEnd)) return false;   // fails only when no further match
				if (ordered)
					// for next iteration, reset to next compatible position:
					del = iterators[k].NodeId;
			}
			
			// If the first combination fails the constraints or filters, the search continues with
			// later candidates.
			computeBounds();
			if ((constraints == null || checkFTConstraints(rangeStart, rangeEnd)) && checkFilters())
				return true;
			
			return nextBefore(rangeEnd);
		}
		
		/// <summary>
		/// Each child must start strictly after the previous one. When a full alignment fails the
		/// constraints, the search restarts one position past the first child; with the first child
		/// at 10, it resumes from 11.
		/// </summary>
		private bool phraseInRange(int rangeStart, int rangeEnd)
		{
			int del = rangeStart;
			
			while (true)
			{
				for (int k = 0, nb = iterators.Length; k < nb; k++)
				{
					if (!iterators[k].skipToNode(del, rangeEnd))
						return false; // fails only when no further match

					// for next iteration, reset to next compatible position:
					del = iterators[k].NodeId + 1;
                    if (del > rangeEnd)
                    {
                        // special case (big words dangling out of
                        // range on the right side)
                        return false;
                    }
				}
				computeBounds();
				if ((constraints == null || checkFTConstraints(rangeStart, rangeEnd)) && checkFilters())
					return true;
				del = iterators[0].NodeId + 1;
			}
		}
		
		/// <summary>
		/// Advances fastest until a candidate passes. When fastest runs out, an earlier child is
		/// advanced and fastest is reset before trying again.
		/// </summary>
		public override bool nextBefore(int rangeEnd)
		{
			init();
			if (fastPhrase)
				return phraseNextBefore(rangeEnd);
			
			while (true)
			{
				if (!fastest.nextBefore(rangeEnd))
				{
					// No more candidate in 'fastest': move another and reset 'fastest'
					if (!moveOtherIters(iterators.Length - 2, rangeEnd))
						return false;
					
					if (!fastest.nextBefore(rangeEnd))
						return false;
				}
				computeBounds();
				if (constraints != null && !checkFTConstraints(currentResetPos, rangeEnd) || !checkFilters())
				{
				}
				else
					return true;
			}
		}
		
		/// <summary>
		/// Works like an odometer. It advances child rank; if that child is exhausted, it first
		/// advances rank - 1 and then moves rank to its next node. Child rank + 1 is then reset so
		/// it rescans. A rank below zero means every child is exhausted.
		/// </summary>
		private bool moveOtherIters(int rank, int rangeEnd)
		{
			if (rank < 0)
				return false;
			
			if (!iterators[rank].nextBefore(rangeEnd))
			{
				if (!moveOtherIters(rank - 1, rangeEnd))
					return false;
				
				if (!iterators[rank].goNextNode(rangeEnd))
				{
					return false; // normal end
				}
			}
			
			// reset the next iterator
			if (ordered)
			{
				// An ordered successor may not start before this child, so it restarts from this
				// child's position.
				iterators[rank + 1].resetToNode(iterators[rank].NodeId);
			}
			else
				iterators[rank + 1].resetToNode(currentResetPos);
			
			return true;
		}
		
		/// <summary>
		/// Advances the first child, then realigns each later child strictly after its predecessor.
		/// Any child reaching rangeEnd ends the search.
		/// </summary>
		private bool phraseNextBefore(int rangeEnd)
		{
			while (true)
			{
				if (fastest.NodeId >= rangeEnd || !fastest.nextBefore(rangeEnd))
					return false;
				
				int i;
				int del = iterators[0].NodeId;
				for (i = 1; i < iterators.Length; i++)
				{
					if (!iterators[i].skipToNode(del + 1, rangeEnd))
						return false;
					del = iterators[i].NodeId;
					if (!(del < rangeEnd))
						return false;
				}
				
				computeBounds();
				if (constraints != null && !checkFTConstraints(currentResetPos, rangeEnd) || !checkFilters())
				{
				}
				else
					return true;
			}
		}
		
		/// <summary> computes the boundaries of the combined iterator.
		/// called by hasNext and next overridden by TokenPredicate for efficient
		/// evaluation
		/// </summary>
		protected internal virtual void  computeBounds()
		{
			// Ordered: the span runs from the first child's start to the last child's end.
			// Unordered: it runs from the smallest start to the largest end, so children at 4..5
			// and 2..2 give 2..5.
			if (ordered)
			{
				curNodeId = iterators[0].NodeId;
				matchEnd = iterators[iterators.Length - 1].NodeEnd;
			}
			else
			{
				// Starting from the extremes lets the first child set both bounds.
				curNodeId = Qizx.Queries.Iterators.PostingIterator_Fields.MAX_NODEID;
				matchEnd = - 1;
				for (int i = 0, nb = iterators.Length; i < nb; i++)
				{
					int pp = iterators[i].NodeId;
					int pe = iterators[i].NodeEnd;
					if (pp < curNodeId)
						curNodeId = pp;
					if (pe > matchEnd)
						matchEnd = pe;
				}
			}
		}
		
		/// <summary>
		/// Stores weightNorm for computeScore, so this must run before scoring.
		/// </summary>
		public override float computeWeighting(Qizx.Api.FullText.Scorer scorer)
		{
			float[] subWeights = new float[iterators.Length];
			for (int i = 0; i < iterators.Length; i++)
			{
				subWeights[i] = iterators[i].computeWeighting(scorer);
			}
			weightNorm = scorer.normAll(subWeights);
			return weight / weightNorm;
		}
		
		public override float computeScore(Qizx.Api.FullText.Scorer scorer)
		{
			// The score array is allocated once and refilled on each call.
			if (subScores == null)
				subScores = new float[iterators.Length];
			for (int i = 0; i < iterators.Length; i++)
			{
				subScores[i] = iterators[i].computeScore(scorer);
			}
			return weight * weightNorm * scorer.scoreAll(subScores);
		}
	}
	
	/// <summary> 
	/// Iterator that matches when all of its child iterators match.
	/// optimized for
	/// a child that matches most frequently.
	/// 
	/// </summary>
	public class PhraseIterator:AllIterator
	{
		/// <summary>
		/// Always ordered. When variable is true, consecutive words must be adjacent (distance
		/// 0..0); otherwise the window equals the word count. For a non-empty word list, either
		/// setting makes init choose fastPhrase.
		/// </summary>
		public PhraseIterator(PostingIterator[] iterators, bool variable):base(iterators)
		{
			setOrdered(true);
			if (variable)
				setDistanceConstraint(0, 0);
			else
				WindowConstraint = iterators.Length;
		}
		
		public override PostingIterator bornAgain()
		{
			// The window stays at -1 only when the iterator was built with variable set, so that
			// flag is recovered from it.
			return copyConstraints(new PhraseIterator(copy(iterators), (constraints.window < 0)));
		}
	}
}
