namespace core
{
    /// <summary>
    /// Small shared value types.
    /// </summary>
    public static class Util
    {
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
