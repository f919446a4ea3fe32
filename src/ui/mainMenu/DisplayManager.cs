using UnityEngine;

namespace ui.mainMenu
{
    /// <summary>
    /// Applies the display settings saved in PlayerPrefs: "ScreenWidth" and "ScreenHeight" (the
    /// current size when unset), "IsFullscreen" (1 for full screen; the current mode when unset) and
    /// "VSyncValue" (the vertical sync count; the current one when unset).
    /// </summary>
    public static class DisplayManager
    {
        public static void UpdateDisplay()
        {
            int width = PlayerPrefs.GetInt("ScreenWidth", Screen.width);
            int height = PlayerPrefs.GetInt("ScreenHeight", Screen.height);
            bool isFullscreen = PlayerPrefs.GetInt("IsFullscreen", Screen.fullScreen ? 1 : 0) == 1;

            Screen.SetResolution(width, height, isFullscreen);
            QualitySettings.vSyncCount = PlayerPrefs.GetInt("VSyncValue", QualitySettings.vSyncCount);
        }
    }
}
