// Part of the Unity engine stand-in (not a Unity type): MonoBehaviour.Invoke and InvokeRepeating timers.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Invoker
    {
        sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeatRate;
            public int frame;
            public bool cancelled;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeatRate)
        {
            entries.Add(new Entry
            {
                owner = owner,
                method = method,
                due = Time.timeExact + time,
                repeatRate = repeatRate,
                frame = Time.frameCount
            });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in entries)
            {
                if (e.owner == owner && (method == null || e.method == method))
                {
                    e.cancelled = true;
                }
            }
        }

        // Calls every timer that is due (scaled time), once per frame at most.
        internal static void Run()
        {
            entries.RemoveAll(e => e.cancelled || e.owner.isDestroyed);
            double now = Time.timeExact;
            int frame = Time.frameCount;
            foreach (Entry e in entries.ToArray())
            {
                if (e.cancelled || e.owner.isDestroyed || e.frame >= frame || now < e.due || !e.owner.gameObjectRef.IsLive)
                {
                    continue;
                }
                if (e.repeatRate > 0f)
                {
                    e.due += e.repeatRate;
                    e.frame = frame;
                }
                else
                {
                    e.cancelled = true;
                }
                Messages.CallByName(e.owner, e.method);
            }
        }

        internal static void Reset()
        {
            entries.Clear();
        }
    }
}
