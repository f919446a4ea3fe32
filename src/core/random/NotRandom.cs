namespace core.random
{
    /// <summary>
    /// Gives the values it was made with, in order and round again, so a test knows every "random" draw.
    /// </summary>
    public class NotRandom : IRandom
    {
        private double[] values;
        private int next;

        public NotRandom(double[] values)
        {
            this.values = values;
        }

        public double NextDouble()
        {
            double value = values[next];
            next = (next + 1) % values.Length;
            return value;
        }

        public void SetSeed(int seed)
        {
            next = 0;
        }
    }
}
