// Stand-in for Unity's UnityEngine.Application: data paths, Quit and a few player settings.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static bool quitRequested;

        public static string persistentDataPath
        {
            get
            {
                // Unity derives this from company and product name; here an environment variable
                // or a fixed folder.
                string overridden = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (!string.IsNullOrEmpty(overridden))
                {
                    return overridden;
                }
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
            }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            quitRequested = true;
            Host.Quit();
        }

        internal static void Reset()
        {
            quitRequested = false;
            targetFrameRate = -1;
        }
    }
}
