namespace core
{
    /// <summary>
    /// Small shared types for grid-based minigames.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// A facing on a grid; end marks no direction.
        /// </summary>
        public enum FaceDir
        {
            Left,
            Right,
            Up,
            Down,
            end
        }
    }
}
