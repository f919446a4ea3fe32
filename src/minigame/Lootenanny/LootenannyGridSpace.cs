using UnityEngine;

namespace minigame.Lootenanny
{
    /// <summary>
    /// One cell of a player's grid; it holds at most one placed block.
    /// </summary>
    public class LootenannyGridSpace : MonoBehaviour
    {
        public LootenannyBlock CurrentPlacedBlock { get; set; }

        public bool hasBlock
        {
            get { return CurrentPlacedBlock != null; }
        }
    }
}
