// Stand-in for Unity's UnityEngine.ParticleSystem: play state, playback time (scaled game time while playing) and module values; emits nothing.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] private MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        [SerializeField] private float m_ShapeRadius = 1f;
        [SerializeField] private MinMaxGradient m_ColorOverLifetime = new MinMaxGradient(Color.white);

        [System.NonSerialized] private bool m_IsPlaying;
        [System.NonSerialized] private bool m_IsPaused;
        [System.NonSerialized] private float m_StoredTime;
        [System.NonSerialized] private float m_RunningSince;

        public bool isPlaying
        {
            get { return m_IsPlaying; }
        }

        /// <summary>Seconds played since the start (frozen while paused or stopped).</summary>
        public float time
        {
            // Counts scaled game time from the last Play and never wraps at the duration, unlike a
            // looping Unity system, whose time starts over each loop.
            get { return m_IsPlaying ? m_StoredTime + (Time.time - m_RunningSince) : m_StoredTime; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(this); }
        }

        public void Play()
        {
            Play(true);
        }

        /// <summary>Starts from 0, or goes on from where a pause left it.</summary>
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                if (!system.m_IsPlaying)
                {
                    if (!system.m_IsPaused)
                    {
                        system.m_StoredTime = 0f;
                    }
                    system.m_RunningSince = Time.time;
                    system.m_IsPlaying = true;
                    system.m_IsPaused = false;
                }
            }
        }

        /// <summary>
        /// stopBehavior is ignored: each affected system stops and its time goes back to 0 at once,
        /// while in Unity the behavior chooses whether living particles are cleared or left to die
        /// out.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                system.m_IsPlaying = false;
                system.m_IsPaused = false;
                system.m_StoredTime = 0f;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                system.Freeze();
            }
        }

        /// <summary>Moves playback on by t seconds and leaves the system paused, as Unity does.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                system.Freeze();
                // Only the stored time moves; no particles are simulated or emitted, unlike
                // Unity's Simulate.
                system.m_StoredTime = (restart ? 0f : system.m_StoredTime) + t;
            }
        }

        private void Freeze()
        {
            m_StoredTime = time;
            m_IsPlaying = false;
            m_IsPaused = true;
        }

        private ParticleSystem[] Affected(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
        }

        /// <summary>The main module: a view of the system's start values; setting through a copy changes the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }

            public MinMaxCurve startSize
            {
                get { return m_System.m_StartSize; }
                set { m_System.m_StartSize = value; }
            }
        }

        /// <summary>The shape module: a view of the emitter's radius.</summary>
        public struct ShapeModule
        {
            private readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float radius
            {
                get { return m_System.m_ShapeRadius; }
                set { m_System.m_ShapeRadius = value; }
            }
        }

        /// <summary>The color-over-lifetime module: a view of its color.</summary>
        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem m_System;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxGradient color
            {
                get { return m_System.m_ColorOverLifetime; }
                set { m_System.m_ColorOverLifetime = value; }
            }
        }
    }
}
