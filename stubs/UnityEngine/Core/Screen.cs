// Stand-in for Unity's UnityEngine.Screen: a fixed 1920x1080 display whose settings are kept.
namespace UnityEngine
{
    public static class Screen
    {
        static int widthValue;
        static int heightValue;

        static Screen()
        {
            Reset();
        }

        public static int width
        {
            get { return widthValue; }
        }

        public static int height
        {
            get { return heightValue; }
        }

        public static bool fullScreen { get; set; }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = widthValue, height = heightValue, refreshRate = 60 }; }
        }

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        /// <summary>
        /// Takes effect at once, so width and height change now; Unity switches only after the
        /// current frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            widthValue = width;
            heightValue = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            widthValue = 1920;
            heightValue = 1080;
            fullScreen = true;
        }
    }
}
