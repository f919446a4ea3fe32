// Stand-in for Unity's UnityEngine.Camera: projection settings, viewport rect, target texture and clear flags; renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic = false;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private RenderTexture m_TargetTexture;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera != null && camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        /// <summary>The viewport, in parts of the screen (0..1).</summary>
        public Rect rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }
    }
}
