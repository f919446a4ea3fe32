// Stand-in for Unity's UnityEngine.MovieTexture: remembers whether it plays and loops; it has no frames, and its duration is whatever the host sets.
namespace UnityEngine
{
    public class MovieTexture : Texture
    {
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Duration;

        [System.NonSerialized] private bool m_IsPlaying;

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        /// <summary>Seconds; settable here (Unity reads it from the movie) so a host can give one.</summary>
        public float duration
        {
            get { return m_Duration; }
            set { m_Duration = value; }
        }

        public void Play()
        {
            m_IsPlaying = true;
        }

        public void Stop()
        {
            m_IsPlaying = false;
        }
    }
}
