using UnityEngine;
using UnityEngine.UI;

namespace minigame.Lootenanny
{
    /// <summary>
    /// Shows the value of the item a player holds; hidden while nothing is held.
    /// </summary>
    public class LootenannyItemCanvas : MonoBehaviour
    {
        [SerializeField]
        private Text valueOutput;

        public void Show(LootenannyItem item)
        {
            gameObject.SetActive(true);
            if (valueOutput != null)
            {
                valueOutput.text = Mathf.RoundToInt(item.ValuePerBlock * item.BlockPositions.Length).ToString();
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
