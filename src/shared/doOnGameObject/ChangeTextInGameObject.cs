/*
 * Sets the text and font size of the UI Text component on the given object. Both values are fixed
 * when the instance is constructed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace shared.doOnGameObject
{
    public class ChangeTextInGameObject : IDoOnGameObject
    {
        private string textToChangeTo;
        private int fontSizeToChangeTo;

        public ChangeTextInGameObject(string textToChangeTo, int fontSizeToChangeTo)
        {
            this.textToChangeTo = textToChangeTo;
            this.fontSizeToChangeTo = fontSizeToChangeTo;
        }

        public void DoOnGameObject(GameObject go)
        {
            var textCmp = go.GetComponentOrThrow<Text>();
            textCmp.text = textToChangeTo;
            textCmp.fontSize = fontSizeToChangeTo;
        }
    }
}
