// Stand-in for Unity's UnityEngine.Mesh: vertex, normal and triangle arrays with the bounds of the vertices; drawn by nothing.
namespace UnityEngine
{
    public class Mesh : Object
    {
        [SerializeField] private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] private Vector3[] m_Normals = new Vector3[0];
        [SerializeField] private int[] m_Triangles = new int[0];
        [SerializeField] private int m_SubMeshCount = 1;
        [SerializeField] private Bounds m_Bounds;

        public Mesh()
        {
        }

        /// <summary>Setting the vertices also recomputes the bounds, as Unity does.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            // The indices are not checked against vertexCount, and the bounds are left as they
            // are. Unity rejects out-of-range indices with an error and recalculates the bounds
            // when triangles are assigned.
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public int subMeshCount
        {
            get { return m_SubMeshCount; }
            set { m_SubMeshCount = value; }
        }

        public Bounds bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds result = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++)
            {
                result.Encapsulate(m_Vertices[i]);
            }
            m_Bounds = result;
        }
    }
}
