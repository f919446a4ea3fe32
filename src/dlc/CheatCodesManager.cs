using core;
using UnityEngine;

namespace dlc
{
    /// <summary>
    /// Entry point of the cheat codes add-on: it says which characters wear their swapped palette
    /// and loads the add-on's assets.
    /// </summary>
    /// <remarks>
    /// The add-on's asset bundle is not shipped with the game, so every load reports null and the
    /// menus carry on without it. A palette swap is a saved choice, PlayerPrefs key
    /// paletteSwapPrefPrefix_c + character name set to 1.
    /// </remarks>
    public class CheatCodesManager
    {
        public const string paletteSwapPrefPrefix_c = "PaletteSwap_";

        private static CheatCodesManager instance;

        public static CheatCodesManager Instance
        {
            get { return instance ?? (instance = new CheatCodesManager()); }
        }

        public bool IsPaletteSwapActiveFor(string characterName)
        {
            return PlayerPrefs.GetInt(paletteSwapPrefPrefix_c + characterName, 0) == 1;
        }

        /// <summary>
        /// Loads assetName from the asset bundle at bundlePath and hands it to onLoaded, or null
        /// when the bundle is not installed.
        /// </summary>
        public void TryLoadAssetBundleAsync<T>(string bundlePath, string assetName, Callbacks.VoidT<T> onLoaded) where T : Object
        {
            Logger.Warning(string.Format("Asset bundle \"{0}\" is not installed; \"{1}\" is not loaded.", bundlePath, assetName));
            onLoaded(null);
        }
    }
}
