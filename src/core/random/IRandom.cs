namespace core.random
{
    /// <summary>
    /// A source of numbers in [0, 1) for core.Random.
    /// </summary>
    public interface IRandom
    {
        double NextDouble();
        void SetSeed(int seed);
    }
}
