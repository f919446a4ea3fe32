/*
 * Shows a boxed struct value in a UI Text and refreshes it whenever the box raises onChanged.
 * SetDisplayedObject subscribes and renders once at once, and each subclass formats the value in
 * UpdateOutput.
 */
using core;
using core.command;
using shared;
using shared.objectWith;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
    public abstract class BoxedValueDisplayer<T> : MonoBehaviour where T : struct
    {
        public Box<T> valueToDisplay { get; protected set; }

        [SerializeField]
        protected Text outputText = null;

        public void SetDisplayedObject(Box<T> toDisplay)
        {
            valueToDisplay = toDisplay;
            valueToDisplay.onChanged += UpdateOutput;
            UpdateOutput();
        }

        protected abstract void UpdateOutput();
    }

    public class BoxedValueDisplayer_Double : BoxedValueDisplayer<double>
    {
        [SerializeField]
        private string outputTextFormat = "00";

        protected override void UpdateOutput()
        {
            // The custom format "00" rounds to a whole number padded to two digits, e.g. 3.7 shows
            // as 04.
            outputText.text = valueToDisplay.Value.ToString(outputTextFormat);
        }
    }

    public class BoxedValueDisplayer_Int : BoxedValueDisplayer<int>
    {
        [SerializeField]
        private string outputTextFormat = "00";

        [SerializeField]
        [Tooltip("If certain other text should be displayed in case of other values (e.g. showing some text instead of 0), specify with these. No error check.")]
        private List<int> overrideTheseValues = new List<int>();
        [SerializeField]
        private List<string> withTheseValues = new List<string>();

        protected override void UpdateOutput()
        {
            string text = valueToDisplay.Value.ToString(outputTextFormat);
            // Example: overrideTheseValues [0] with withTheseValues ["None"] shows None for 0,
            // while 7 falls through to the formatted 07.
            int index = overrideTheseValues.IndexOf(valueToDisplay.Value);
            if(index >= 0)
            {
                text = withTheseValues[index];
            }
            outputText.text = text;
        }
    }
}
