// Stand-in for Unity's UnityEngine.LineRenderer: a Renderer holding the points of a line (two at the start, as Unity's).
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] resized = new Vector3[value < 0 ? 0 : value];
                System.Array.Copy(m_Positions, resized, System.Math.Min(m_Positions.Length, resized.Length));
                m_Positions = resized;
            }
        }

        /// <summary>Unity's older name for positionCount.</summary>
        public int numPositions
        {
            get { return positionCount; }
            set { positionCount = value; }
        }

        /// <summary>An index outside the line is reported and ignored, as Unity does.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }
    }
}
