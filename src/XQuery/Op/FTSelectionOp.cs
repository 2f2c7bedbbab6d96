using System.Qizx.Queries;
using System.Qizx.Util;
using System.Qizx.Xdm;

namespace System.Qizx.XQuery.Op
{
    /** Any selection operator.  */
    [Serializable]
    public abstract class FTSelectionOp : Expression
    {
        public Expression[] children;
        /** First selection (or single selection for a NotOp) */
        public FTSelectionOp exp1;
        /** Second selection */
        public FTSelectionOp exp2;
        /** Optional weight for a FTContains */
        public Expression weight;
        /** Optional position filters (different from {@link #matchOptions})*/
        public FTPosFilters posFilters;
        /**
         * Optional sets of match options to apply to the match selection for this
         * expression.
         */
        public MatchOptions matchOptions;

        /**
         * Expand this expression into a FTSelection instance, resolving exclusions.
         * @param focus    evaluation focus
         * @param context  evaluation context
         * @param inheritedMatchOptions  common match options
         * @return a new FTSelection instance
         */
        public abstract Selection expand(Focus focus, EvalContext context,
                                         MatchOptions inheritedMatchOptions,
                                         float inheritedWeight);

        public override int Flags {
            get { return Constant ? ISCONST_FLAG : 0; }
        }

        public void addChild(Expression child)
        {
            children = addExpr(children, child);
        }

        public override bool Constant {
            get {
                return (posFilters == null
                        || posFilters.distance == null || posFilters.distance.Constant)
                    && (posFilters == null
                        || posFilters.windowExpr == null || posFilters.windowExpr.Constant)
                    && (exp1 == null || exp1.Constant)
                    && (exp2 == null || exp2.Constant);
            }
        }

        public FTSelectionOp(FTSelectionOp exp)
        {
            children = new Expression[] { exp1 = exp };
        }

        public FTSelectionOp(Expression exp)
        {
            children = new Expression[] { exp };
        }

        public override Expression Child(int rank)
        {
            if (rank == 0)
                return exp1;
            else if (rank == 1)
                return exp2;
            return null;
        }

        /**
         * Default static checker for a match selection, checks on child nodes.
         * Redefine this as needed.
         */
        public override Expression StaticCheck(ModuleContext context, int flags)
        {
            exp1 = (FTSelectionOp) context.staticCheck(exp1, flags);
            exp2 = (FTSelectionOp) context.staticCheck(exp2, flags);
            if (posFilters != null) {
                posFilters.distance = (RangeExpr) context.staticCheck(posFilters.distance, 0);
                posFilters.windowExpr = context.staticCheck(posFilters.windowExpr, 0);
            }
            return this;
        }

        /**
         * Expand the common match options for this selections.
         * Override this if needed.
         * @param s                 the Selection to expand (match options and
         *                          positional filter)
         * @param focus             evaluation focus
         * @param context           evaluation context
         * @param inherited         inherited common match options from parent expr
         * @param inheritedWeight   inherited weight from parent expr
         */
        protected internal virtual void expandOptions(Selection s, Focus focus,
                                                      EvalContext context,
                                                      MatchOptions inherited,
                                                      float inheritedWeight)
        {
            s.MatchOptions = expandMatchOptions(inherited);
            s.setPosFilters(expandPositionFilters(focus, context));
            s.Weight = expandWeight(focus, context, inheritedWeight);
        }

        /**
         * Expand the positional filters of this selection.
         * Override this if needed.
         * @param focus             evaluation focus
         * @param context           evaluation context
         * @return the effective positional filters, or null if none
         */
        protected internal virtual PosFilters expandPositionFilters(Focus focus, EvalContext context)
        {
            if (posFilters == null)
                return null;

            PosFilters pf = new PosFilters(posFilters);
            if (posFilters.distance != null) {
                pf.distanceRange = posFilters.distance.evaluate(focus, context);
            }
            if (posFilters.windowExpr != null) {
                if (posFilters.windowUnit != 1)
                    context.error("FT0001", this,
                                  "unsupported window unit");
                pf.window = (int) posFilters.windowExpr.evalAsInteger(focus, context);
            }
            return pf;
        }

        /**
         * Expand the common match options for this selections.
         * Override this if needed.
         * @param inherited         inherited common match options from parent expr
         * @return the effective match options
         */
        protected internal virtual MatchOptions expandMatchOptions(MatchOptions inherited)
        {
            MatchOptions opts = inherited;
            // uses match options of this expr, with defaults from parent expr
            if (matchOptions != null) {
                opts = new MatchOptions(matchOptions);

                // defaults have been defined in matchOptions enclosing expression
                if (opts.language == null)
                    opts.language = inherited.language;
                if (opts.caseSensitivity == MatchOptions.UNSPECIFIED)
                    opts.caseSensitivity = inherited.caseSensitivity;
                if (opts.diacritics == MatchOptions.UNSPECIFIED)
                    opts.diacritics = inherited.diacritics;
                if (opts.stemming == MatchOptions.UNSPECIFIED)
                    opts.stemming = inherited.stemming;
                if (opts.wildcards == MatchOptions.UNSPECIFIED)
                    opts.wildcards = inherited.wildcards;
                if (opts.thesauri == null)
                    opts.thesauri = inherited.thesauri;
            }
            return opts;
        }

        /**
         * Expand the weight of this selection.
         * Override this if needed.
         * @param inheritedWeight         inherited weight from parent expr
         */
        protected internal virtual float expandWeight(Focus focus, EvalContext context,
                                                      float inheritedWeight)
        {
            if (weight != null)
                return weight.evalAsFloat(focus, context);
            else
                return inheritedWeight;
        }
    }

    [Serializable]
    public class FTAndOp : FTSelectionOp
    {
        public FTAndOp(FTSelectionOp exp1, FTSelectionOp exp2) : base(exp1)
        {
            addChild(this.exp2 = exp2);
        }
        public FTAndOp(FTSelectionOp exp1) : base(exp1)
        {
        }
        public override Selection expand(Focus focus, EvalContext context,
                                          MatchOptions inherited, float inheritedWeight)
        {
            And and = new And();
            // this also sets weight
            expandOptions(and, focus, context, inherited, inheritedWeight);
            MatchOptions effectiveOpts = and.MatchOptions;
            and.setChildren(exp1.expand(focus, context, effectiveOpts, and.Weight),
                            exp2.expand(focus, context, effectiveOpts, and.Weight));
            return and;
        }
    }
}
