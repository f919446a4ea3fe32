// Stand-in for Unity's UnityEngine.MeshFilter: holds the mesh of its object; reading mesh gives this filter its own copy first, as Unity does.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        [System.NonSerialized] private Mesh m_OwnCopy;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || !ReferenceEquals(m_Mesh, m_OwnCopy))
                {
                    m_OwnCopy = m_Mesh == null ? new Mesh() : CopyOf(m_Mesh);
                    m_Mesh = m_OwnCopy;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_OwnCopy = value;
            }
        }

        /// <summary>
        /// Copies only vertices, normals, triangles, submesh count and bounds; Unity's instance
        /// copies all mesh data, UVs and colors included.
        /// </summary>
        internal static Mesh CopyOf(Mesh source)
        {
            Mesh copy = new Mesh();
            copy.name = source.name + " Instance";
            copy.vertices = source.vertices;
            copy.normals = source.normals;
            copy.triangles = source.triangles;
            copy.subMeshCount = source.subMeshCount;
            copy.bounds = source.bounds;
            return copy;
        }
    }
}
