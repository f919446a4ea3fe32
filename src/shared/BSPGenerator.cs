using System.Collections.Generic;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Scatters points over a rectangle without clumping: the rectangle is split (binary space
    /// partitioning) into as many cells as points are wanted, and each cell gets one point.
    /// </summary>
    public static class BSPGenerator
    {
        /// <summary>
        /// Up to count points between min and max. No cell is split below minCellSize, so fewer
        /// points come back when the area is too small for count of them.
        /// </summary>
        public static List<Vector2> GetRandomPoints(int count, Vector2 minCellSize, Vector2 min, Vector2 max)
        {
            List<Rect> cells = new List<Rect> { new Rect(min.x, min.y, max.x - min.x, max.y - min.y) };
            while (cells.Count < count)
            {
                int largest = 0;
                for (int i = 1; i < cells.Count; i++)
                {
                    if (cells[i].width * cells[i].height > cells[largest].width * cells[largest].height)
                    {
                        largest = i;
                    }
                }

                Rect cell = cells[largest];
                bool splitAlongX = cell.width / minCellSize.x >= cell.height / minCellSize.y;
                float length = splitAlongX ? cell.width : cell.height;
                float minLength = splitAlongX ? minCellSize.x : minCellSize.y;
                if (length < 2f * minLength)
                {
                    break;
                }

                float cut = core.Random.Range(minLength, length - minLength);
                cells.RemoveAt(largest);
                if (splitAlongX)
                {
                    cells.Add(new Rect(cell.x, cell.y, cut, cell.height));
                    cells.Add(new Rect(cell.x + cut, cell.y, cell.width - cut, cell.height));
                }
                else
                {
                    cells.Add(new Rect(cell.x, cell.y, cell.width, cut));
                    cells.Add(new Rect(cell.x, cell.y + cut, cell.width, cell.height - cut));
                }
            }

            List<Vector2> points = new List<Vector2>();
            foreach (Rect cell in cells)
            {
                // Half the minimum size stays clear on each side, so points of neighbouring cells
                // are at least that far apart.
                float marginX = Mathf.Min(minCellSize.x, cell.width) / 2f;
                float marginY = Mathf.Min(minCellSize.y, cell.height) / 2f;
                points.Add(new Vector2(core.Random.Range(cell.xMin + marginX, cell.xMax - marginX),
                                       core.Random.Range(cell.yMin + marginY, cell.yMax - marginY)));
            }
            return points;
        }
    }
}
