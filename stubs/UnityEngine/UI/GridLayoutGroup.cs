// Stand-in for Unity's UnityEngine.UI.GridLayoutGroup: a grid layout holding its cell size; lays nothing out.
using UnityEngine;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }
    }
}
