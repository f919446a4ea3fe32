/*
 * Gives System.Random's draws in [0, 1).
 */
namespace core.random
{
    public class SeededRandom : IRandom
    {
        private System.Random generator = new System.Random();

        public double NextDouble()
        {
            return generator.NextDouble();
        }

        public void SetSeed(int seed)
        {
            // Replaces the generator, so a repeated seed repeats the same sequence of draws.
            generator = new System.Random(seed);
        }
    }
}
