// Stand-in for Unity's UnityEngine.Renderer: enabled flag, materials (reading material/materials gives this renderer its own copies first, as Unity does) and world bounds; draws nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];

        /// <summary>The entries of m_Materials that are this renderer's own copies.</summary>
        [System.NonSerialized] private Material[] m_Owned = new Material[0];

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material (a blank one when it has none).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[] { new Material() };
                    Own(0, m_Materials[0]);
                }
                return Instance(0);
            }
            set
            {
                sharedMaterial = value;
                Own(0, value);
            }
        }

        /// <summary>This renderer's own copies of all its materials.</summary>
        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Instance(i);
                }
                return result;
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Own(i, m_Materials[i]);
                }
            }
        }

        /// <summary>The world box around the object's mesh (from its MeshFilter), or around a unit cube when it has none.</summary>
        public Bounds bounds
        {
            get { return Collider.TransformBox(transform, LocalBox()); }
        }

        private Bounds LocalBox()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            if (mesh != null && mesh.vertexCount > 0)
            {
                return mesh.bounds;
            }
            return new Bounds(Vector3.zero, Vector3.one);
        }

        private Material Instance(int index)
        {
            Material shared = m_Materials[index];
            if (shared == null)
            {
                return null;
            }
            if (index < m_Owned.Length && ReferenceEquals(m_Owned[index], shared))
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            m_Materials[index] = copy;
            Own(index, copy);
            return copy;
        }

        private void Own(int index, Material owned)
        {
            if (m_Owned.Length < m_Materials.Length)
            {
                Material[] grown = new Material[m_Materials.Length];
                System.Array.Copy(m_Owned, grown, m_Owned.Length);
                m_Owned = grown;
            }
            m_Owned[index] = owned;
        }
    }
}
