/*
 * Implements fn:index-of lazily. Exec evaluates the source sequence, the searched item and an
 * optional collation, and returns a Sequence that wraps the source. Each Next on that Sequence
 * advances the source, counting positions from 1, until an item compares equal to the searched
 * one; that position is the current value. Sequence also acts as the ComparisonContext for these
 * comparisons, supplying the collation, the implicit timezone and the empty-ordering rule taken
 * from the evaluation context.
 */
using System;
using System.Qizx.XQuery.Op;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Impl;
using System.Globalization;

namespace System.Qizx.XQuery.Fn
{
	/// <summary>
	/// Function index-of
	/// </summary>
	public class IndexOf : Function
	{
		internal static Prototype[] protos =
		{
			Prototype.fn ("index-of", XQType.INTEGER.star, typeof (Exec))
                .arg ("seqParam", XQType.ANY_ATOMIC_TYPE.star)
                .arg ("srchParam", XQType.ANY_ATOMIC_TYPE),
			Prototype.fn ("index-of", XQType.INTEGER.star, typeof (Exec))
                .arg ("seqParam", XQType.ANY_ATOMIC_TYPE.star)
                .arg ("srchParam", XQType.ANY_ATOMIC_TYPE)
                .arg ("collationLiteral", XQType.STRING)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}

        public class Exec : Call 
		{
			public override XQValue eval (Focus focus, EvalContext context)
			{
                XQValue s1 = args[0].eval(focus, context);
                XQItem s2 = args[1].evalAsItem(focus, context);
                // Only the three-argument form passes a collation expression; otherwise
                // getCollator receives null.
                CompareInfo collator = getCollator(args.Length <= 2 ? null : args[2], focus, context);

                context.at(this);
                return new Sequence(s1, s2, context, collator);
			}
		}

		public class Sequence : IntegerValue, ComparisonContext
		{
            internal XQValue source;
            internal XQItem searched;
            internal EvalContext context;
            internal CompareInfo collator;
			
			public override long ValueAsInteger {
                get {
                    // Both ValueAsInteger and getValue return the 1-based position of the latest
                    // match.
                    return position;
                }
            }

            public virtual int ImplicitTimezone
            {
                get
                {
                    return context.ImplicitTimezone;
                }
            }

            /// <summary>
            /// position counts every source item consumed, not only matches, so it is the index in
            /// the original sequence. For example, searching 10 in (10, 20, 10) yields 1 and then
            /// 3.
            /// </summary>
            internal int position = 0;

			internal Sequence (XQValue source, XQItem searched, 
                EvalContext context, CompareInfo collator)
			{
				this.source = source;
				this.searched = searched;
                this.context = context;
                this.collator = collator;
			}

			public override bool Next ()
			{
				while (source.Next ()) {
					position++;
					// The Sequence passes itself as the comparison context, so the collator and
					// timezone given at construction govern equality.
					if (source.CompareTo (searched, this, 0) == 0)
						return true;
				}
				return false;
			}

			public override long getValue ()
			{
				return position;
			}

			public override XQValue BornAgain ()
			{
                // BornAgain restarts from a fresh copy of the source, with position back at 0, so
                // the matches can be iterated again.
                return new Sequence(source.BornAgain(), searched, context, collator);
			}

            public virtual bool emptyGreatest()
            {
                return context.emptyGreatest();
            }

            public virtual CompareInfo getCollator()
            {
                return collator;
            }
		}

	}
}
