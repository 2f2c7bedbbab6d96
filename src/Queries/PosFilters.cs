namespace System.Qizx.Queries
{
    /// <summary>Positional filters of a selection: window in words (-1 = none) and evaluated distance range.</summary>
    [Serializable]
    public class PosFilters
    {
        public int window = -1;
        public object distanceRange;

        public PosFilters()
        {
        }

        public PosFilters(PosFilters other)
        {
            window = other.window;
            distanceRange = other.distanceRange;
        }
    }
}
