/*
 * Wraps Unity's global time scale for the whole game: the static members reach the instance
 * exposed as Game.Instance.Time. That instance pauses by zeroing the scale and remembers the
 * previous scale to restore. A separate force-all-pause toggle stashes the scale in
 * forceAllPauseTimescale and makes the reported deltas zero, even the unscaled one. It also relays
 * frame times measured by the FrameTimer_Start and FrameTimer_Stop pair to registered callbacks,
 * keeping the start timer active only while callbacks exist.
 */
using core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace time
{
    public class Time : MonoBehaviour
    {
        [SerializeField]
        private FrameTimer_Start frameTimerStart;
        [SerializeField]
        private FrameTimer_Stop frameTimerStop;

        private float previousTimeScale;
        /// <summary>
        /// Negative means force-all-pause is off; otherwise it holds the time scale to put back
        /// when the toggle is switched off.
        /// </summary>
        private float forceAllPauseTimescale = -1f;
        private List<Callbacks.VDouble> onReportFrameTime = new List<Callbacks.VDouble>();

        public void Awake()
        {
            previousTimeScale = UnityEngine.Time.timeScale;
            if (frameTimerStart != null && frameTimerStop != null)
            {
                frameTimerStart.Initialize(ReportFrameTime);
                frameTimerStop.Initialize(frameTimerStart);
            }
        }

        private float deltaTime_
        {
            get
            {
                return forceAllPauseTimescale < 0f ? UnityEngine.Time.deltaTime : 0f;
            }
        }

        private float deltaTimeNoPause_
        {
            get
            {
                // Zero even for the unscaled delta while force-all-pause is on, so code that keeps
                // running through normal pauses also stops.
                return forceAllPauseTimescale < 0f ? UnityEngine.Time.unscaledDeltaTime : 0f;
            }
        }

        private float fixedDeltaTime_
        {
            get
            {
                return forceAllPauseTimescale < 0f ? UnityEngine.Time.fixedDeltaTime : 0f;
            }
        }
        
        private void SetPause(bool shouldBePaused)
        {
            // Requests matching the current state return early; without this, pausing twice would
            // store 0 as previousTimeScale and the later unpause would restore 0.
            if((UnityEngine.Time.timeScale == 0f && shouldBePaused)
                || (UnityEngine.Time.timeScale != 0f && !shouldBePaused))
            {
                return;
            }

            // Swaps current and remembered scales: at scale 1, pausing sets 0 and remembers 1;
            // unpausing then sets 1 and remembers 0.
            float newTimeScale = (shouldBePaused) ? 0f : previousTimeScale;
            previousTimeScale = UnityEngine.Time.timeScale;
            UnityEngine.Time.timeScale = newTimeScale;

            if(newTimeScale != 0f)
            {
                // The physics step follows the scale, e.g. scale 0.5 gives 0.01; it is left as it
                // is at scale 0.
                UnityEngine.Time.fixedDeltaTime = newTimeScale * 0.02f;
            }
        }

        private void SetTimeScale(float timeScale)
        {
            UnityEngine.Time.timeScale = timeScale;
            // Also becomes the value that a later pause and unpause returns to.
            previousTimeScale = timeScale;
            if(timeScale != 0f)
            {
                UnityEngine.Time.fixedDeltaTime = timeScale * 0.02f;
            }
        }

        public void RegisterForFrameTimes(Callbacks.VDouble callback)
        {
            onReportFrameTime.Add(callback);
            frameTimerStart.ShouldBeActive = true;
        }

        public void UnregisterForFrameTimes(Callbacks.VDouble callback)
        {
            if(onReportFrameTime.Contains(callback))
            {
                onReportFrameTime.Remove(callback);
            }
            frameTimerStart.ShouldBeActive = onReportFrameTime.Count > 0;
        }

        private void ReportFrameTime(double timeUsed)
        {
            // Walks backwards so RemoveAt in the catch does not skip the next callback; any
            // callback that throws is dropped for good.
            for(int i = onReportFrameTime.Count - 1; i >= 0; --i)
            {
                try
                {
                    onReportFrameTime[i](timeUsed);
                }
                catch(Exception)
                {
                    onReportFrameTime.RemoveAt(i);
                    frameTimerStart.ShouldBeActive = onReportFrameTime.Count > 0;
                }
            }
        }

        public static float deltaTime
        {
            get
            {
                return Game.Instance.Time.deltaTime_;
            }
        }

        public static float deltaTimeNoPause
        {
            get
            {
                return Game.Instance.Time.deltaTimeNoPause_;
            }
        }

        public static float fixedDeltaTime
        {
            get
            {
                return Game.Instance.Time.fixedDeltaTime_;
            }
        }

        public static bool IsPaused()
        {
            return UnityEngine.Time.timeScale == 0f;
        }

        public static void Pause()
        {
            Game.Instance.Time.SetPause(true);
        }
        public static void Unpause()
        {
            Game.Instance.Time.SetPause(false);
        }

        public static float timeScale
        {
            get { return UnityEngine.Time.timeScale; }
            set { Game.Instance.Time.SetTimeScale(value); }
        }

        public static void ToggleForceAllPause()
        {
            if (Game.Instance.Time.forceAllPauseTimescale >= 0f)
            {
                // Both branches write timeScale directly, bypassing SetPause, so previousTimeScale
                // is untouched by the toggle.
                UnityEngine.Time.timeScale = Game.Instance.Time.forceAllPauseTimescale;
                Game.Instance.Time.forceAllPauseTimescale = -1f;
            }
            else
            {
                Game.Instance.Time.forceAllPauseTimescale = UnityEngine.Time.timeScale;
                UnityEngine.Time.timeScale = 0f;
            }
        }
    }
}
