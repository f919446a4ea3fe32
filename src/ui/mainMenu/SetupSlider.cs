/*
 * A horizontal slider that edits a float through get and set callbacks. It keeps its own
 * normalized position on [0,1] and maps that to a value through a piecewise-linear table of
 * SliderSpeed points. ValueToSliderNormalized and SliderNormalizedToValue walk the same table in
 * opposite directions. After EnableSlider registers the input command with the menu player, each
 * input call does one of two things. It either moves the position by the horizontal input scaled
 * by unpaused frame time, or, when input is idle or mostly vertical, snaps to any clamp target
 * within tolerance. On a change it writes the mapped value back and redraws. Initialize must run
 * before EnableSlider, because Initialize creates the command.
 */
using System;
using System.Collections.Generic;
using core;
using core.command;
using UnityEngine;
using UnityEngine.UI;

namespace ui.mainMenu
{
    public class SetupSlider : MonoBehaviour
    {
        private Callbacks.Float howToGetValue;
        private Callbacks.VDouble howToSetValue;

        [SerializeField]
        private Text labelOutput;
        [SerializeField]
        private Text valueOutput;

        [SerializeField, Tooltip("A visual slider. Expected to be able to have its anchors shifted on [0,1] to reflect movement.")]
        private RectTransform sliderOutput;

        /// <summary>
        /// Created in Initialize with two arguments, vertical then horizontal, which OnSliderInput
        /// reads.
        /// </summary>
        private ExecuteWithArgsCommand<float> sliderInputCommand;

        // Our actual value, not what's reflected on screen.
        private float normalizedSliderPos;

        /// <summary>
        /// Tolerance is compared against the mapped value, not against the normalized position.
        /// </summary>
        [SerializeField, Tooltip("When a slider is released within Tolerance of a Target, clamp to that value. No error check.")]
        private List<OddsClamp> ClampTargets;

        /// <summary>
        /// The breakpoints follow an implicit starting point of (Normalized 0, Target 0). The two
        /// walks expect both Target and Normalized to increase along the list.
        /// </summary>
        [SerializeField, Tooltip("Specify the target value to reach when the slider is in a given normalized position. Assumes 1:1 mapping on [0,1] if not specified. No error check.")]
        private List<SliderSpeed> SpeedTargets;

        /// <summary>
        /// A horizontal input of 1, held for this many seconds, moves the position from 0 to 1.
        /// </summary>
        [SerializeField, Tooltip("It takes this many seconds to go the slider's full distance.")]
        private float timeForFullSlide = 4.0f;

        /// <summary>
        /// Format for the value text, which is shown with an "x" prefix.
        /// </summary>
        [SerializeField]
        private string multiplierOutputFormat = "0.0";

        /// <summary>
        /// One interval in the normalized slider to target mapping.
        /// </summary>
        [Serializable]
        public class SliderSpeed
        {
            public float Target;
            public float Normalized;

            /// <summary>
            /// The target is taken as an int and stored as a float.
            /// </summary>
            public SliderSpeed(int target, float normalized)
            {
                this.Target = target;
                this.Normalized = normalized;
            }
        }

        [Serializable]
        public class OddsClamp
        {
            public float Target;
            public float Tolerance;
        }

        public void Initialize(string label, Callbacks.Float howToGetValue, Callbacks.VDouble howToSetValue)
        {
            this.howToGetValue = howToGetValue;
            this.howToSetValue = howToSetValue;

            sliderInputCommand = new ExecuteWithArgsCommand<float>(2, this.OnSliderInput);

            // Derives the starting position from the current value, so the slider opens where the
            // value already is.
            normalizedSliderPos = ValueToSliderNormalized(this.howToGetValue(), this.SpeedTargets);
            this.labelOutput.text = label;
            RefreshUi();
        }

        private void RefreshUi()
        {
            // Shows the value read back through the getter, so the text reflects whatever the
            // setter actually stored.
            valueOutput.text = ("x" + (this.howToGetValue()).ToString(multiplierOutputFormat));
            // Setting both x anchors to the position and zeroing anchoredPosition places the rect
            // at that fraction of its parent's width.
            sliderOutput.anchorMin = new Vector2(normalizedSliderPos, sliderOutput.anchorMin.y);
            sliderOutput.anchorMax = new Vector2(normalizedSliderPos, sliderOutput.anchorMax.y);
            sliderOutput.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Allows the menu player to interact with the slider.
        /// </summary>
        public void EnableSlider(int playerIndex)
        {
            Game.Instance.MenuPlayer.SendVertAndHorizInput.Add(this.sliderInputCommand);
        }

        /// <summary>
        /// Disallows the menu player to interact with the slider.
        /// </summary>
        public void DisableSlider()
        {
            Game.Instance.MenuPlayer.SendVertAndHorizInput.Remove(sliderInputCommand);
        }

        /// <summary>
        /// Assume movable input is any vector with |horiz| >= 0.25 and |vert| <= |horiz|.
        /// Assume 1 normalized input slide = 4 seconds of sliding.
        /// </summary>
        /// <param name="input">Vertical, then horizontal input.</param>
        private void OnSliderInput(params float[] input)
        {
            var vert = input[0];
            var horiz = input[1];

            float cached = this.normalizedSliderPos;

            // This branch treats input as released when |horiz| is below 0.25 or vertical input
            // dominates. Every clamp target is checked, so if several match, the last one wins.
            // For example, a target of 1 with tolerance 0.1 and a current value of 1.05 snaps the
            // position to ValueToSliderNormalized(1).
            if (Mathf.Abs(horiz) < 0.25f || Mathf.Abs(vert) > Mathf.Abs(horiz))
            {
                var speed = SliderNormalizedToValue(this.normalizedSliderPos, this.SpeedTargets);
                for (int i = 0; i < this.ClampTargets.Count; i++)
                {
                    if (Mathf.Abs(speed - this.ClampTargets[i].Target) < this.ClampTargets[i].Tolerance)
                    {
                        this.normalizedSliderPos = ValueToSliderNormalized(this.ClampTargets[i].Target, this.SpeedTargets);
                    }
                }

            }
            else
            {
                // For example, with horiz 1, timeForFullSlide 4 and a frame time of 0.5, the
                // position moves by 0.125. The result is then clamped to [0,1].
                this.normalizedSliderPos += horiz / timeForFullSlide * time.Time.deltaTimeNoPause;
                this.normalizedSliderPos = Mathf.Clamp01(this.normalizedSliderPos);
            }

            // This is an exact float comparison, so the setter and redraw run only when the
            // position really changed.
            if (cached != this.normalizedSliderPos)
            {
                this.howToSetValue(SetupSlider.SliderNormalizedToValue(this.normalizedSliderPos, this.SpeedTargets));
                this.RefreshUi();
            }
        }

        /// <summary>
        /// Walks the segments from (0,0). Each segment takes up to its value span from target and
        /// adds that fraction of its normalized width. For example, with points (Target 1, Norm
        /// 0.5) and (Target 5, Norm 1), a target of 3 adds 0.5, then 2/4 of 0.5, giving 0.75.
        /// Values past the last point cap at its Normalized.
        /// </summary>
        public static float ValueToSliderNormalized(float target, List<SliderSpeed> speedTargets)
        {
            // The value to return is the sum of the target values for the slider intervals before this.
            var returnVal = 0f;
            var slow = new SliderSpeed(0, 0);

            // "Speed" as in originally defined interpolation speeds, from 0 to speedTargets.Count
            if (speedTargets.Count == 0)
            {
                // An empty table gets a single (1,1) point added to the passed list itself, which
                // gives a 1:1 mapping on [0,1] from then on.
                speedTargets.Add(new SliderSpeed(1, 1));
            }
            SliderSpeed fast;
            int i = 0;
            do
            {
                fast = speedTargets[i];
                // Positive.
                var targetDist = fast.Target - slow.Target;
                // Positive.
                var actualDist = Mathf.Min(target, targetDist);
                // A segment of zero value span adds its full normalized width.
                returnVal += (targetDist == 0 ? 1.0f : actualDist / targetDist) * (fast.Normalized - slow.Normalized);

                target -= actualDist;
                slow = fast;
                i++;
            }
            while (i < speedTargets.Count && target > 0);

            return returnVal;
        }

        /// <summary>
        /// The inverse walk, consuming normalized width and adding value span. With the same points
        /// as above, 0.75 adds 1 and then 0.25/0.5 of 4, giving 3. Positions beyond the last point
        /// cap at its Target.
        /// </summary>
        public static float SliderNormalizedToValue(float sliderNormalized, List<SliderSpeed> speedTargets)
        {
            // The value to return is the sum of the target values for the slider intervals before this.
            var returnVal = 0f;
            var slow = new SliderSpeed(0, 0);

            // "Speed" as in originally defined interpolation speeds, from 0 to speedTargets.Count
            if (speedTargets.Count == 0)
            {
                speedTargets.Add(new SliderSpeed(1, 1));
            }
            SliderSpeed fast;
            int i = 0;
            do
            {
                fast = speedTargets[i];
                // Positive.
                var targetDist = fast.Normalized - slow.Normalized;
                // Positive.
                var actualDist = Mathf.Min(sliderNormalized, targetDist);
                // A segment of zero normalized width adds its full value span.
                returnVal += (targetDist == 0 ? 1 : actualDist / targetDist) * (fast.Target - slow.Target);

                sliderNormalized -= actualDist;
                slow = fast;
                i++;
            }
            while (i < speedTargets.Count && sliderNormalized > 0);

            return returnVal;
        }
    }
}
