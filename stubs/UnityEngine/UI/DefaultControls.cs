// Stand-in for Unity's UnityEngine.UI.DefaultControls: makes the UI objects Unity's menu would (only the raw image here).
using UnityEngine;

namespace UnityEngine.UI
{
    public static class DefaultControls
    {
        /// <summary>The sprites Unity's default controls use; none are needed for a raw image.</summary>
        public struct Resources
        {
        }

        /// <summary>A "RawImage" object with a RectTransform of 100 x 100 and a RawImage.</summary>
        public static GameObject CreateRawImage(Resources resources)
        {
            GameObject go = new GameObject("RawImage");
            RectTransform rect = go.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(100f, 100f);
            go.AddComponent<RawImage>();
            return go;
        }
    }
}
