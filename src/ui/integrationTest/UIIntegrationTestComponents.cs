using UnityEngine;
using UnityEngine.UI;

namespace ui.integrationTest
{
    /*
     * Attaches to a TextPlus and sets its Gender. Exists so we have a way to get TextPluses to write certain values without setting that on every one.
     * */
    public class TestPlusGenderer : MonoBehaviour
    {
        [SerializeField]
        private TextPlus myText = null;

        [SerializeField]
        private bool isMasculine = false;

        public void Awake()
        {
            this.myText.IsMasculine = this.isMasculine;
        }
    }

    /*
     * Adds a TimerDisplay to the GameObject this is added to during Awake.
     * */
    public class TimerDisplayAdder : MonoBehaviour
    {
        [SerializeField]
        Text displayText = null;

        [SerializeField]
        float time;

        [SerializeField]
        string displayFormatterName;

        [SerializeField]
        GameObject disableOnExpire = null;


        public void Awake()
        {
            // displayFormatterName must name a public static method on TimerDisplay taking one
            // argument and returning a string; otherwise the method is null and the call fails.
            var displayFormatterMethod = typeof(TimerDisplay).GetMethod(displayFormatterName);
            TimerDisplay.DisplayFormatter displayFormatter = f => (string)displayFormatterMethod.Invoke(null, new object[] { f });
            // A time of zero or less is passed as false for the fourth argument.
            TimerDisplay.AddTo(this.gameObject, s => this.displayText.text = s, time, time > 0.0f, displayFormatter,
                () =>
                {
                    if (this.disableOnExpire != null)
                    {
                        this.disableOnExpire.SetActive(false);
                    }
                });
        }
    }
}
