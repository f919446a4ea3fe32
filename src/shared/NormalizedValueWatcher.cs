/*
 * Pairs value getters with handlers. After Run registers it with the game updater, every update it
 * passes each getter's result (possibly null) to its handler. This goes on until Dispose
 * unregisters it.
 */
using System;
using System.Collections.Generic;
using time;

namespace shared
{
    public class NormalizedValueWatcher<T> : IDisposable where T : struct
    {
        public delegate T? HowToGet();
        public delegate void WhatToDoWith(T? t);

        public NormalizedValueWatcher()
        {
        }

        ~NormalizedValueWatcher()
        {
            Dispose();
        }

        bool hasBeenDisposed;
        bool isRunning;

        /// <summary>
        /// Kept parallel with whatToDoWithValues: index i in each list comes from the same AddValue
        /// call, and OnUpdate relies on that pairing.
        /// </summary>
        List<HowToGet> howToGetValues = new List<HowToGet>();
        List<WhatToDoWith> whatToDoWithValues = new List<WhatToDoWith>();

        public void Dispose()
        {
            if (!hasBeenDisposed)
            {
                if (isRunning)
                {
                    core.Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
                }

                hasBeenDisposed = true;
            }
        }

        /// <summary>
        /// Pairs may be added before or after Run; the loop rereads Count, so a new pair is served
        /// from the next update on.
        /// </summary>
        public void AddValue(HowToGet howToGet, WhatToDoWith whatToDo)
        {
            howToGetValues.Add(howToGet);
            whatToDoWithValues.Add(whatToDo);
        }

        public void Run()
        {
            core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);
            isRunning = true;
        }

        void OnUpdate(float dt)
        {
            for (int i = 0; i < howToGetValues.Count; ++i)
            {
                whatToDoWithValues[i]
                    (
                    howToGetValues[i]()
                    );
            }
        }
    }
}
