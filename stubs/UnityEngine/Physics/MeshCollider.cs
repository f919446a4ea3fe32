// Stand-in for Unity's UnityEngine.MeshCollider: its bounds are those of its mesh (a unit box when it has no vertices).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        internal override Bounds LocalBox
        {
            get { return m_Mesh != null && m_Mesh.vertexCount > 0 ? m_Mesh.bounds : base.LocalBox; }
        }
    }
}
