/*
 * Models full-text selections as a tree. Each node carries match options, a weight that starts at
 * 1, and positional filters; And and Not add child selections.
 */
namespace System.Qizx.Queries
{
    /// <summary>A full-text selection: match options, weight and positional filters.</summary>
    [Serializable]
    public abstract class Selection
    {
        private PosFilters posFilters;

        public virtual MatchOptions MatchOptions { get; set; }
        public virtual float Weight { get; set; } = 1f;
        public virtual PosFilters PosFilters { get { return posFilters; } }

        /// <summary>
        /// Stores the given instance itself, so later changes to it show through the PosFilters
        /// getter.
        /// </summary>
        public virtual void setPosFilters(PosFilters filters)
        {
            posFilters = filters;
        }
    }

    /// <summary>Conjunction of two selections.</summary>
    [Serializable]
    public class And : Selection
    {
        public virtual Selection Child1 { get; private set; }
        public virtual Selection Child2 { get; private set; }

        /// <summary>
        /// Child1 and Child2 can only be set through this method, and always both at once.
        /// </summary>
        public virtual void setChildren(Selection a, Selection b)
        {
            Child1 = a;
            Child2 = b;
        }
    }

    /// <summary>Negation of a selection.</summary>
    [Serializable]
    public class Not : Selection
    {
        public virtual Selection Child { get; set; }
    }
}
