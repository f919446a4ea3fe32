// Stand-in for Unity's UnityEngine.Projector: a Behaviour holding its orthographic size; projects nothing.
namespace UnityEngine
{
    public class Projector : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 10f;

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }
    }
}
