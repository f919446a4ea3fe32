/*
 * On Start, uses the Text's authored content as a lookup key and replaces it with TextByLanguage's
 * result, falling back to this object's own Text.
 */
using core;
using UnityEngine;
using UnityEngine.UI;


namespace ui
{
    public class SetTextForCurrentLanguage : MonoBehaviour
    {
        #region Members
        [SerializeField]
        Text textOutput;
        #endregion
        #region Unity
        public void Start()
        {
            if (textOutput == null)
                textOutput = GetComponent<Text>();

            string defaultText = textOutput.text;
            textOutput.text = TextByLanguage.Get(defaultText);
        }
        #endregion
    }
}
