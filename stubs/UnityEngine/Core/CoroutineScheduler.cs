// Part of the Unity engine stand-in (not a Unity type): runs coroutines with Unity's timing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineScheduler
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static int doneCount;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner == null || !owner.gameObjectRef.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner == null ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        static Coroutine StartChild(Coroutine parent, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = parent.owner, routine = routine, implicitParent = parent };
            running.Add(c);
            return c;
        }

        // Runs the routine up to its next yield and records what it waits for.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                c.wait = Coroutine.Wait.None;
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    Kill(c);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object y = c.routine.Current;
                c.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds)
                {
                    c.wait = Coroutine.Wait.Seconds;
                    c.resumeAt = Time.timeExact + ((WaitForSeconds)y).seconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    c.wait = Coroutine.Wait.EndOfFrame;
                    return;
                }
                if (y is WaitForFixedUpdate)
                {
                    c.wait = Coroutine.Wait.FixedUpdate;
                    return;
                }
                Coroutine child = y as Coroutine;
                if (child == null && y is IEnumerator)
                {
                    child = StartChild(c, (IEnumerator)y);
                    c.wait = Coroutine.Wait.Child;
                    c.child = child;
                    Wait(c, child);
                    Step(child);
                    return;
                }
                if (child != null)
                {
                    if (child.done)
                    {
                        continue;
                    }
                    c.wait = Coroutine.Wait.Child;
                    c.child = child;
                    Wait(c, child);
                    return;
                }
                c.wait = Coroutine.Wait.NextFrame;
                return;
            }
        }

        static void Wait(Coroutine waiter, Coroutine on)
        {
            if (on.waiters == null)
            {
                on.waiters = new List<Coroutine>();
            }
            on.waiters.Add(waiter);
        }

        // A routine that ran to its end: whoever waited on it resumes at once.
        static void Finish(Coroutine c)
        {
            MarkDone(c);
            if (c.waiters == null)
            {
                return;
            }
            foreach (Coroutine w in c.waiters.ToArray())
            {
                if (!w.done && w.wait == Coroutine.Wait.Child && w.child == c)
                {
                    w.child = null;
                    Step(w);
                }
            }
        }

        static void MarkDone(Coroutine c)
        {
            if (!c.done)
            {
                c.done = true;
                ++doneCount;
            }
        }

        // Stops a routine and the nested routines it runs through yield.
        static void Kill(Coroutine c)
        {
            MarkDone(c);
            Coroutine child = c.child;
            if (child != null && child.implicitParent == c && !child.done)
            {
                Kill(child);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.owner == owner)
            {
                Kill(c);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
            {
                if (!c.done && c.owner == owner)
                {
                    MarkDone(c);
                }
            }
        }

        static Coroutine[] Snapshot()
        {
            if (doneCount > 0)
            {
                running.RemoveAll(c => c.done);
                doneCount = 0;
            }
            return running.ToArray();
        }

        static bool OwnerGone(Coroutine c)
        {
            if (c.owner.isDestroyed || !c.owner.gameObjectRef.IsLive)
            {
                MarkDone(c);
                return true;
            }
            return false;
        }

        // After Update: routines that waited for a frame or for scaled seconds.
        internal static void ResumeFrame()
        {
            int frame = Time.frameCount;
            double now = Time.timeExact;
            foreach (Coroutine c in Snapshot())
            {
                if (c.done || c.yieldFrame >= frame || OwnerGone(c))
                {
                    continue;
                }
                if (c.wait == Coroutine.Wait.NextFrame || (c.wait == Coroutine.Wait.Seconds && now >= c.resumeAt))
                {
                    Step(c);
                }
            }
        }

        internal static void ResumeEndOfFrame()
        {
            Resume(Coroutine.Wait.EndOfFrame);
        }

        internal static void ResumeFixedUpdate()
        {
            Resume(Coroutine.Wait.FixedUpdate);
        }

        static void Resume(Coroutine.Wait kind)
        {
            List<Coroutine> due = new List<Coroutine>();
            foreach (Coroutine c in Snapshot())
            {
                if (!c.done && c.wait == kind)
                {
                    due.Add(c);
                }
            }
            foreach (Coroutine c in due)
            {
                if (!c.done && c.wait == kind && !OwnerGone(c))
                {
                    Step(c);
                }
            }
        }

        internal static void Reset()
        {
            running.Clear();
            doneCount = 0;
        }
    }
}
