// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: loads scenes the host builds (no scene files).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        struct Request
        {
            public string path;
            public LoadSceneMode mode;
        }

        static readonly List<string> buildPaths = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Request> pending = new List<Request>();
        static readonly HashSet<int> loadedHandles = new HashSet<int>();
        static Scene active = new Scene(1, "");
        static int nextHandle = 2;
        static bool loading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // "Scenes/Board/MainMenu", "Assets/Scenes/Board/MainMenu.unity" and "MainMenu" name the same scene.
        static string Normalize(string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (path.StartsWith("Assets/"))
            {
                path = path.Substring("Assets/".Length);
            }
            if (path.EndsWith(".unity"))
            {
                path = path.Substring(0, path.Length - ".unity".Length);
            }
            if (path.IndexOf('/') < 0)
            {
                foreach (string known in buildPaths)
                {
                    if (known.Substring(known.LastIndexOf('/') + 1) == path)
                    {
                        return known;
                    }
                }
            }
            return path;
        }

        internal static void Register(string path, Action build)
        {
            path = Normalize(path);
            if (!buildPaths.Contains(path))
            {
                buildPaths.Add(path);
            }
            builders[path] = build;
        }

        internal static int BuildIndexOf(string path)
        {
            return buildPaths.IndexOf(Normalize(path));
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Unity finishes a load in a later frame; here a call made outside a host frame loads
            // at once, and one made inside one waits in pending until RunPendingLoads.
            pending.Add(new Request { path = Normalize(sceneName), mode = mode });
            if (!Host.inFrame)
            {
                RunPendingLoads();
            }
        }

        internal static void RunPendingLoads()
        {
            if (loading)
            {
                return;
            }
            loading = true;
            try
            {
                for (int guard = 0; pending.Count > 0 && guard < 100; ++guard)
                {
                    Request r = pending[0];
                    pending.RemoveAt(0);
                    Load(r.path, r.mode);
                }
            }
            finally
            {
                loading = false;
            }
        }

        static void Load(string path, LoadSceneMode mode)
        {
            Scene scene = new Scene(nextHandle++, "Assets/" + path + ".unity");
            if (mode == LoadSceneMode.Single)
            {
                Engine.UnloadScene();
                loadedHandles.Clear();
                active = scene;
                Time.MarkLevelLoad();
            }
            else
            {
                loadedHandles.Add(scene.handle);
            }
            Action build;
            // A path that has no builder still unloads the current scene in Single mode and raises
            // sceneLoaded with an empty scene, where Unity logs an error and loads nothing.
            if (builders.TryGetValue(path, out build) && build != null)
            {
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers != null)
            {
                foreach (UnityAction<Scene, LoadSceneMode> h in handlers.GetInvocationList())
                {
                    try
                    {
                        h(scene, mode);
                    }
                    catch (Exception e)
                    {
                        Engine.Report(e);
                    }
                }
            }
        }

        internal static void Reset()
        {
            buildPaths.Clear();
            builders.Clear();
            pending.Clear();
            loadedHandles.Clear();
            active = new Scene(1, "");
            nextHandle = 2;
            loading = false;
            sceneLoaded = null;
        }
    }
}
