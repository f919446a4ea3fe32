// Stand-in for Unity's UnityEngine.Canvas: render mode, camera and plane distance of a UI root; draws nothing.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public float planeDistance
        {
            get { return m_PlaneDistance; }
            set { m_PlaneDistance = value; }
        }
    }
}
