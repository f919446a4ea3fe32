using UnityEngine;

namespace minigame.Lootenanny
{
    /// <summary>
    /// One block of an item, a child of the item at a whole number of cells from its first block.
    /// </summary>
    public class LootenannyBlock : MonoBehaviour
    {
        public LootenannyItem ParentItem
        {
            get { return GetComponentInParent<LootenannyItem>(); }
        }

        /// <summary>
        /// The space of the holding (or owning) player's grid this block is over, or null.
        /// </summary>
        public LootenannyGridSpace CurrentlyOverSpace
        {
            get
            {
                LootenannyGrid grid = ParentItem.CurrentGrid;
                return grid != null ? grid.SpaceAt(transform.position) : null;
            }
        }
    }
}
