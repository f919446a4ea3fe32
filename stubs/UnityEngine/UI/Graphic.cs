// Stand-in for Unity's UnityEngine.UI.Graphic: color, material and texture of a UI element on a RectTransform; builds no mesh and draws nothing.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        [System.NonSerialized] private Material m_DefaultMaterial;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The material set, else this graphic's default UI material.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                if (m_DefaultMaterial == null)
                {
                    m_DefaultMaterial = new Material();
                    m_DefaultMaterial.name = "Default UI Material";
                }
                return m_DefaultMaterial;
            }
            set { m_Material = value; }
        }

        public virtual Texture mainTexture
        {
            get { return null; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>Unity marks the mesh for rebuilding; nothing is rebuilt here.</summary>
        public virtual void SetVerticesDirty()
        {
        }

        /// <summary>Unity calls this when it rebuilds the mesh; nothing here calls it.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetVerticesDirty();
        }
    }
}
