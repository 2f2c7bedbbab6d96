namespace System.Qizx.Api.FullText
{
    /// <summary>Source of full-text scoring objects.</summary>
    public interface FullTextFactory
    {
    }

    /// <summary>Scoring strategy: combines sub-weights and sub-scores.</summary>
    public interface Scorer
    {
        float normAll(float[] weights);
        float scoreAll(float[] scores);
    }
}
