// Not a Unity type: the entry points for the program that plays the engine's part (frames, reset, assets, scenes, keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        internal static bool inFrame;
        static double fixedAccumulator;

        // Exceptions that messages and coroutines threw since the last Reset (Unity logs and goes on).
        public static IReadOnlyList<Exception> Exceptions
        {
            get { return Engine.exceptions; }
        }

        public static void Frame(float seconds)
        {
            if (inFrame)
            {
                throw new InvalidOperationException("Host.Frame called from inside a frame.");
            }
            inFrame = true;
            try
            {
                Time.BeginFrame(seconds);
                Input.BeginFrame();
                Engine.RunStarts();

                float fixedStep = Time.fixedDeltaTime;
                if (fixedStep > 0f)
                {
                    fixedAccumulator += Time.deltaTime;
                    int steps = 0;
                    // The loop stops after 100000 steps in one frame. A step also counts as due
                    // when the accumulator is short of it by less than a ten-thousandth of a step.
                    // Unity has no such step count and limits catch-up through
                    // Time.maximumDeltaTime.
                    while (fixedAccumulator >= fixedStep - fixedStep * 1e-4 && steps < 100000)
                    {
                        fixedAccumulator -= fixedStep;
                        ++steps;
                        Time.AdvanceFixed();
                        Time.inFixedStep = true;
                        try
                        {
                            Engine.RunFixedUpdate();
                            PhysicsWorld.Step(fixedStep);
                        }
                        finally
                        {
                            Time.inFixedStep = false;
                        }
                        CoroutineScheduler.ResumeFixedUpdate();
                    }
                }

                Engine.RunUpdate();
                CoroutineScheduler.ResumeFrame();
                Invoker.Run();
                Engine.RunLateUpdate();
                CoroutineScheduler.ResumeEndOfFrame();
                SceneManagement.SceneManager.RunPendingLoads();
                Engine.ProcessDestroys();
            }
            finally
            {
                inFrame = false;
            }
        }

        public static void Reset()
        {
            inFrame = false;
            Engine.Reset();
            CoroutineScheduler.Reset();
            Invoker.Reset();
            Resources.Reset();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Application.Reset();
            Screen.Reset();
            QualitySettings.vSyncCount = 1;
            PhysicsWorld.Reset();
            fixedAccumulator = 0;
            Engine.exceptions.Clear();
        }

        public static void RegisterResource(string path, Object asset)
        {
            Resources.Register(path, asset);
        }

        // An empty GameObject registered as a prefab under path: components added to it, or to objects
        // parented under it, get no messages (a GameObject built in the scene and registered later has had Awake).
        public static GameObject NewPrefab(string path)
        {
            string name = path.Replace('\\', '/').TrimEnd('/');
            GameObject go = new GameObject(name.Substring(name.LastIndexOf('/') + 1), false);
            go.AttachTransform(new Transform());
            go.isPrefab = true;
            Resources.Register(path, go);
            return go;
        }

        public static void RegisterScene(string path, Action build)
        {
            SceneManagement.SceneManager.Register(path, build);
        }

        public static void SetKey(KeyCode key, bool isDown)
        {
            Input.SetKey(key, isDown);
        }

        public static void Quit()
        {
            Engine.RunApplicationQuit();
        }
    }
}
