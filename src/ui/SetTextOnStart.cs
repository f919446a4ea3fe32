/*
 * On Start, writes textToSet into myText, discarding whatever the Text held before.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
    public class SetTextOnStart : MonoBehaviour
    {
        #region Members
        [SerializeField, Tooltip("Text component to target.")]
        Text myText;
        [SerializeField, Tooltip("Overwrites any existing contents.")]
        string textToSet;
        #endregion
        #region Unity
        public void Start()
        {
            myText.text = textToSet;
        }
        #endregion
    }
}
