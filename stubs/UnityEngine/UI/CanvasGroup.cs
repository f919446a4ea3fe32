// Stand-in for Unity's UnityEngine.CanvasGroup: the alpha of a UI subtree (kept between 0 and 1).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
