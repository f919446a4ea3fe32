using System.Collections.Generic;
using UnityEngine;

namespace minigame.Lootenanny
{
    /// <summary>
    /// A player's storage grid: numRows rows of numColumns spaces, cellSize apart, laid out from
    /// this object's position along x (columns) and y (rows). Indexed [row][col].
    /// </summary>
    public class LootenannyGrid : MonoBehaviour
    {
        [SerializeField]
        private int numRows = 5;
        [SerializeField]
        private int numColumns = 6;
        [SerializeField]
        private float cellSize = 1f;

        private List<List<LootenannyGridSpace>> rows;

        public int Count
        {
            get { return Rows.Count; }
        }

        public List<LootenannyGridSpace> this[int row]
        {
            get { return Rows[row]; }
        }

        private List<List<LootenannyGridSpace>> Rows
        {
            get
            {
                if (rows == null)
                {
                    // The spaces are made on first use, so the serialized size is in place by then.
                    rows = new List<List<LootenannyGridSpace>>();
                    for (int row = 0; row < numRows; row++)
                    {
                        rows.Add(new List<LootenannyGridSpace>());
                        for (int col = 0; col < numColumns; col++)
                        {
                            GameObject space = new GameObject(string.Format("Space {0},{1}", row, col));
                            space.transform.SetParent(transform, false);
                            space.transform.localPosition = new Vector3(col * cellSize, row * cellSize, 0);
                            rows[row].Add(space.AddComponent<LootenannyGridSpace>());
                        }
                    }
                }
                return rows;
            }
        }

        public bool GetIndexOf(LootenannyGridSpace space, out int row, out int col)
        {
            for (row = 0; row < Count; row++)
            {
                col = Rows[row].IndexOf(space);
                if (space != null && col >= 0)
                {
                    return true;
                }
            }
            row = -1;
            col = -1;
            return false;
        }

        /// <summary>
        /// The space within half a cell of the position (depth ignored), or null off the grid.
        /// </summary>
        public LootenannyGridSpace SpaceAt(Vector3 position)
        {
            Vector3 local = position - transform.position;
            int col = Mathf.RoundToInt(local.x / cellSize);
            int row = Mathf.RoundToInt(local.y / cellSize);
            if (row < 0 || row >= Count || col < 0 || col >= numColumns)
            {
                return null;
            }
            return Rows[row][col];
        }

        /// <summary>
        /// The sum of the value per block of every placed block.
        /// </summary>
        public int GetScore()
        {
            float score = 0;
            foreach (List<LootenannyGridSpace> row in Rows)
            {
                foreach (LootenannyGridSpace space in row)
                {
                    if (space.hasBlock)
                    {
                        score += space.CurrentPlacedBlock.ParentItem.ValuePerBlock;
                    }
                }
            }
            return Mathf.RoundToInt(score);
        }
    }
}
