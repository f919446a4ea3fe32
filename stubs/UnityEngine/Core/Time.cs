// Stand-in for Unity's UnityEngine.Time: frame time driven by Host.Frame.
namespace UnityEngine
{
    public static class Time
    {
        static double scaledNow;
        static double unscaledNow;
        static double fixedTimeValue;
        static double levelLoadTime;
        static float delta;
        static float unscaledDelta;
        static float timeScaleValue = 1f;
        static float fixedDelta = 0.02f;
        static int frames;
        internal static bool inFixedStep;

        internal static double timeExact
        {
            get { return scaledNow; }
        }

        internal static double unscaledTimeExact
        {
            get { return unscaledNow; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDelta : delta; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedDelta; }
            set { fixedDelta = value; }
        }

        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeValue : scaledNow); }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledNow; }
        }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        public static int frameCount
        {
            get { return frames; }
        }

        /// <summary>
        /// No maximumDeltaTime cap: a long frame passes its whole length into deltaTime and time,
        /// where Unity clamps deltaTime to Time.maximumDeltaTime, a third of a second by default.
        /// </summary>
        internal static void BeginFrame(float seconds)
        {
            ++frames;
            unscaledDelta = seconds;
            delta = seconds * timeScaleValue;
            unscaledNow += seconds;
            scaledNow += delta;
        }

        internal static void AdvanceFixed()
        {
            fixedTimeValue += fixedDelta;
        }

        internal static void MarkLevelLoad()
        {
            levelLoadTime = scaledNow;
        }

        internal static void Reset()
        {
            scaledNow = 0;
            unscaledNow = 0;
            fixedTimeValue = 0;
            levelLoadTime = 0;
            delta = 0f;
            unscaledDelta = 0f;
            timeScaleValue = 1f;
            fixedDelta = 0.02f;
            frames = 0;
            inFixedStep = false;
        }
    }
}
