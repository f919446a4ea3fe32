using System.Globalization;
using core;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
    /// <summary>
    /// Counts a time down (or up) with the pausable game time and writes it out through a
    /// formatter every frame. A countdown stops at zero and calls its expiry callback once.
    /// </summary>
    /// <remarks>
    /// TimeElapsed is the time the timer currently shows: the time left while counting down, the
    /// time passed while counting up. Setting it to zero ends a countdown on its next tick.
    /// </remarks>
    public class TimerDisplay : MonoBehaviour
    {
        public delegate string DisplayFormatter(float time);

        /// <summary>
        /// How much bigger an inflating text becomes when its time runs out.
        /// </summary>
        private const float inflateScale_c = 1.25f;

        private Callbacks.VoidT<string> setText;
        private DisplayFormatter displayFormatter;
        private Callbacks.Void onTimeExpired;
        private float startingTime;
        private bool isCountingDown;
        private bool shouldInflateWhenTimeExpired;
        private Vector3 initialScale;

        public float TimeElapsed { get; set; }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Counts the text down from startingTime. With shouldInflateWhenTimeExpired the text grows
        /// when the time runs out, and Reset shrinks it back.
        /// </summary>
        public static TimerDisplay AddTo(Text timedText, float startingTime, bool shouldInflateWhenTimeExpired, DisplayFormatter displayFormatter,
            Callbacks.Void onTimeExpired = null, bool shouldDisplayStartingTime = true)
        {
            TimerDisplay timer = AddTo(timedText.gameObject, s => timedText.text = s, startingTime, true, displayFormatter, onTimeExpired, shouldDisplayStartingTime);
            timer.shouldInflateWhenTimeExpired = shouldInflateWhenTimeExpired;
            return timer;
        }

        /// <summary>
        /// Adds a running timer to the object. Counting up starts at startingTime and never expires.
        /// Without shouldDisplayStartingTime nothing is written until the first tick.
        /// </summary>
        public static TimerDisplay AddTo(GameObject container, Callbacks.VoidT<string> setText, float startingTime, bool isCountingDown,
            DisplayFormatter displayFormatter, Callbacks.Void onTimeExpired = null, bool shouldDisplayStartingTime = true)
        {
            TimerDisplay timer = container.AddComponent<TimerDisplay>();
            timer.setText = setText;
            timer.displayFormatter = displayFormatter;
            timer.onTimeExpired = onTimeExpired;
            timer.startingTime = startingTime;
            timer.isCountingDown = isCountingDown;
            timer.initialScale = container.transform.localScale;
            timer.TimeElapsed = startingTime;
            timer.IsRunning = true;
            if (shouldDisplayStartingTime)
            {
                timer.Display();
            }
            return timer;
        }

        public void Stop()
        {
            IsRunning = false;
        }

        public void Resume()
        {
            IsRunning = true;
        }

        /// <summary>
        /// Starts again from the starting time, running.
        /// </summary>
        public void Reset()
        {
            TimeElapsed = startingTime;
            if (shouldInflateWhenTimeExpired)
            {
                transform.localScale = initialScale;
            }
            IsRunning = true;
            Display();
        }

        public void Update()
        {
            if (!IsRunning)
            {
                return;
            }

            if (isCountingDown)
            {
                TimeElapsed = Mathf.Max(TimeElapsed - time.Time.deltaTime, 0f);
            }
            else
            {
                TimeElapsed += time.Time.deltaTime;
            }
            Display();

            if (isCountingDown && TimeElapsed <= 0f)
            {
                IsRunning = false;
                if (shouldInflateWhenTimeExpired)
                {
                    transform.localScale = initialScale * inflateScale_c;
                }
                if (onTimeExpired != null)
                {
                    onTimeExpired();
                }
            }
        }

        private void Display()
        {
            setText(displayFormatter(TimeElapsed));
        }

        /// <summary>
        /// Whole seconds rounded up, at least two digits: 9.2 shows "10", 0.4 shows "01".
        /// </summary>
        public static string NoDecimal_TwoDigits_Ceil(float time)
        {
            return Mathf.CeilToInt(time).ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Whole seconds rounded down, at least two digits: 9.8 shows "09".
        /// </summary>
        public static string NoDecimal_TwoDigits_Floor(float time)
        {
            return Mathf.FloorToInt(time).ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Seconds with hundredths: 9.257 shows "09.25".
        /// </summary>
        public static string Decimal_FourDigits(float time)
        {
            return (Mathf.Floor(time * 100f) / 100f).ToString("00.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Minutes, seconds and hundredths: 150 shows "2:30.00".
        /// </summary>
        public static string Time_FiveDigits(float time)
        {
            int hundredths = Mathf.FloorToInt(time * 100f);
            int minutes = hundredths / 6000;
            float seconds = (hundredths % 6000) / 100f;
            return minutes.ToString(CultureInfo.InvariantCulture) + ":" + seconds.ToString("00.00", CultureInfo.InvariantCulture);
        }
    }
}
