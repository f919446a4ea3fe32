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

        /// <summary>
        /// A cell of a grid, by row and column.
        /// </summary>
        public struct GridPos
        {
            public int row;
            public int col;

            public GridPos(int row, int col)
            {
                this.row = row;
                this.col = col;
            }
        }
    }
}
