using UnityEngine;

namespace dlc
{
    /// <summary>
    /// The cheat codes options submenu. Its prefab ships in the cheat codes asset bundle, which the
    /// options menu clones and then initializes; its selectables and their effects come with that
    /// bundle, so there is nothing to set up here.
    /// </summary>
    public class OptionsMenuCheatController : MonoBehaviour
    {
        public void Initialize()
        {
        }
    }
}
