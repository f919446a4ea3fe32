using System.Collections.Generic;
using UnityEngine;

namespace minigame.Lootenanny
{
    /// <summary>
    /// A player's conveyor: while feeding, every spawnPeriod seconds the next item of the player's
    /// list comes into the first empty slot. Items sent back from the grid take an empty slot too,
    /// or are refused when every slot is full.
    /// </summary>
    public class LootenannyQueue : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("In order, the slot nearest the grid first.")]
        private Transform[] slots;
        [SerializeField]
        private float spawnPeriod = 1f;

        private LootenannyItem[] queuedItems;
        private Queue<GameObject> itemsToCome;
        private LootenannyItemCanvas itemCanvas;
        private int playerIndex;
        private bool isFeeding;
        private float timeToNextSpawn;

        /// <summary>
        /// One entry per slot; null where a slot is empty.
        /// </summary>
        public IList<LootenannyItem> CurrentlyQueuedItems
        {
            get { return queuedItems; }
        }

        public void Initialize(IEnumerable<GameObject> itemTemplates, LootenannyItemCanvas itemCanvas, int playerIndex)
        {
            queuedItems = new LootenannyItem[slots.Length];
            itemsToCome = new Queue<GameObject>(itemTemplates);
            this.itemCanvas = itemCanvas;
            this.playerIndex = playerIndex;
        }

        public void StartFeeding()
        {
            isFeeding = true;
            timeToNextSpawn = 0;
        }

        public void StopFeeding()
        {
            isFeeding = false;
        }

        public void Update()
        {
            if (!isFeeding || time.Time.IsPaused())
            {
                return;
            }
            timeToNextSpawn -= time.Time.deltaTime;
            if (timeToNextSpawn <= 0 && itemsToCome.Count > 0 && FirstEmptySlot() >= 0)
            {
                timeToNextSpawn = spawnPeriod;
                GameObject itemObject = Instantiate(itemsToCome.Dequeue(), transform.position, Quaternion.identity);
                itemObject.SetActive(true);
                LootenannyItem item = itemObject.GetComponent<LootenannyItem>();
                LootenannyController controller = FindObjectOfType<LootenannyController>();
                if (controller != null)
                {
                    controller.RegisterForItemSFX(item, playerIndex);
                }
                Return(item);
            }
        }

        /// <summary>
        /// Puts the item in the first empty slot; false if there is none.
        /// </summary>
        public bool Return(LootenannyItem item)
        {
            int slot = FirstEmptySlot();
            if (slot < 0)
            {
                return false;
            }
            queuedItems[slot] = item;
            item.SetQueue(this);
            item.Initialize(itemCanvas, item.NumTimesRotated, 0, 0, slots[slot], null);
            return true;
        }

        public void Remove(LootenannyItem item)
        {
            for (int i = 0; i < queuedItems.Length; i++)
            {
                if (queuedItems[i] == item)
                {
                    queuedItems[i] = null;
                }
            }
        }

        private int FirstEmptySlot()
        {
            for (int i = 0; i < queuedItems.Length; i++)
            {
                if (queuedItems[i] == null)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
