using UnityEngine;

namespace minigame.Lootenanny
{
    /// <summary>
    /// A player's bin: an item put down with a block within radius of it (depth ignored) is thrown
    /// away.
    /// </summary>
    public class LootenannyTrash : MonoBehaviour
    {
        [SerializeField]
        private float radius = 2f;

        public bool IsOver(LootenannyItem item)
        {
            foreach (LootenannyBlock block in item.Blocks)
            {
                Vector3 offset = block.transform.position - transform.position;
                if (new Vector2(offset.x, offset.y).magnitude <= radius)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
