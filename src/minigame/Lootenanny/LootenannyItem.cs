using System.Collections.Generic;
using core;
using shared;
using shared.move;
using UnityEngine;

namespace minigame.Lootenanny
{
    /// <summary>
    /// A piece of loot made of blocks (its LootenannyBlock children, the first one the pivot). It
    /// is picked up from a player's queue or grid, turned a quarter at a time, and put down either
    /// on the trash, which throws it away, or wholly over the grid, where it snaps into the spaces
    /// and sends any item it covers back to the queue. Observers hear "pickup", "rotate", "place"
    /// and "trash".
    /// </summary>
    public class LootenannyItem : PickupableBase, IObservable
    {
        [SerializeField]
        private float valuePerBlock = 10f;
        [SerializeField]
        [Tooltip("Distance between neighbouring blocks; the same as the grid's cell size.")]
        private float blockSize = 1f;

        private List<IObserver> observers = new List<IObserver>();
        private LootenannyItemCanvas itemCanvas;
        private LootenannyGrid placedOnGrid;
        private LootenannyQueue queue;

        public float ValuePerBlock
        {
            get { return valuePerBlock; }
        }

        public int NumTimesRotated { get; private set; }

        public LootenannyBlock[] Blocks
        {
            get { return GetComponentsInChildren<LootenannyBlock>(); }
        }

        public LootenannyBlock FirstBlock
        {
            get { return Blocks[0]; }
        }

        /// <summary>
        /// Offsets of the blocks from the first, in cells, before any rotation (x: columns, y: rows).
        /// </summary>
        public Vector2[] BlockPositions
        {
            get
            {
                LootenannyBlock[] blocks = Blocks;
                Vector2[] positions = new Vector2[blocks.Length];
                for (int i = 0; i < blocks.Length; i++)
                {
                    Vector3 offset = (blocks[i].transform.localPosition - blocks[0].transform.localPosition) / blockSize;
                    positions[i] = new Vector2(Mathf.Round(offset.x), Mathf.Round(offset.y));
                }
                return positions;
            }
        }

        /// <summary>
        /// The grid the item lies on, or while held, the grid of the player holding it.
        /// </summary>
        public LootenannyGrid CurrentGrid
        {
            get
            {
                if (holder != null)
                {
                    LootenannyPlayer player = holder.GetComponentInParent<LootenannyPlayer>();
                    return player != null ? player.Grid : null;
                }
                return placedOnGrid;
            }
        }

        /// <summary>
        /// Turned numTimesRotated quarters; placed on grid at (gridRow, gridCol) if a grid is given,
        /// otherwise slid over to slot (an item given itself as slot stays where it is).
        /// </summary>
        public void Initialize(LootenannyItemCanvas itemCanvas, int numTimesRotated, int gridRow, int gridCol, Transform slot, LootenannyGrid grid)
        {
            this.itemCanvas = itemCanvas;
            NumTimesRotated = 0;
            for (int i = 0; i < numTimesRotated; i++)
            {
                Rotate();
            }
            if (grid != null)
            {
                transform.position += grid[gridRow][gridCol].transform.position - FirstBlock.transform.position;
                PlaceOn(grid, null);
            }
            else if (slot != null)
            {
                if (slot != transform)
                {
                    transform.SetParent(slot, true);
                }
                StartCoroutine(Coroutines.LerpPosition(transform, slot.position, true, 0.4f));
            }
        }

        public void SetQueue(LootenannyQueue queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// A quarter turn clockwise: a block at (x, y) from the first goes to (y, -x).
        /// </summary>
        public void Rotate()
        {
            NumTimesRotated = (NumTimesRotated + 1) % 4;
            transform.localRotation = Quaternion.AngleAxis(-90f * NumTimesRotated, Vector3.forward);
            AlertObservers("rotate");
        }

        public override bool CanPutDown()
        {
            LootenannyPlayer player = holder != null ? holder.GetComponentInParent<LootenannyPlayer>() : null;
            if (player == null)
            {
                return false;
            }
            if (player.Trash != null && player.Trash.IsOver(this))
            {
                return true;
            }
            foreach (LootenannyBlock block in Blocks)
            {
                if (block.CurrentlyOverSpace == null)
                {
                    return false;
                }
            }
            return true;
        }

        public override void OnPickup(Pickupper pickupper)
        {
            // Stops the slide into a queue slot, which would otherwise pull the item off the hand.
            StopAllCoroutines();
            RemoveFromGrid();
            if (queue != null)
            {
                queue.Remove(this);
                queue = null;
            }
            base.OnPickup(pickupper);
            LootenannyPlayer player = pickupper.GetComponentInParent<LootenannyPlayer>();
            if (player != null)
            {
                player.HeldItemCurrent = this;
            }
            if (itemCanvas != null)
            {
                itemCanvas.Show(this);
            }
            AlertObservers("pickup");
        }

        public override void OnPutDown(Pickupper pickupper)
        {
            LootenannyPlayer player = pickupper.GetComponentInParent<LootenannyPlayer>();
            bool isOverTrash = player.Trash != null && player.Trash.IsOver(this);
            LootenannyGrid grid = player.Grid;
            base.OnPutDown(pickupper);
            player.HeldItemCurrent = null;
            if (itemCanvas != null)
            {
                itemCanvas.Hide();
            }

            if (isOverTrash)
            {
                AlertObservers("trash");
                Destroy(gameObject);
                return;
            }

            placedOnGrid = grid;
            LootenannyGridSpace firstSpace = FirstBlock.CurrentlyOverSpace;
            transform.position += firstSpace.transform.position - FirstBlock.transform.position;
            PlaceOn(grid, player.Queue);
            AlertObservers("place");
        }

        /// <summary>
        /// Takes the spaces under the blocks; items already there go back to returnQueue (or are
        /// thrown away without one).
        /// </summary>
        private void PlaceOn(LootenannyGrid grid, LootenannyQueue returnQueue)
        {
            placedOnGrid = grid;
            transform.SetParent(grid.transform, true);
            List<LootenannyItem> displaced = new List<LootenannyItem>();
            List<LootenannyGridSpace> spaces = new List<LootenannyGridSpace>();
            foreach (LootenannyBlock block in Blocks)
            {
                LootenannyGridSpace space = block.CurrentlyOverSpace;
                if (space.hasBlock && space.CurrentPlacedBlock.ParentItem != this && !displaced.Contains(space.CurrentPlacedBlock.ParentItem))
                {
                    displaced.Add(space.CurrentPlacedBlock.ParentItem);
                }
                spaces.Add(space);
            }
            foreach (LootenannyItem item in displaced)
            {
                item.RemoveFromGrid();
                if (returnQueue == null || !returnQueue.Return(item))
                {
                    Destroy(item.gameObject);
                }
            }
            LootenannyBlock[] blocks = Blocks;
            for (int i = 0; i < blocks.Length; i++)
            {
                spaces[i].CurrentPlacedBlock = blocks[i];
            }
        }

        private void RemoveFromGrid()
        {
            if (placedOnGrid == null)
            {
                return;
            }
            for (int row = 0; row < placedOnGrid.Count; row++)
            {
                foreach (LootenannyGridSpace space in placedOnGrid[row])
                {
                    if (space.hasBlock && space.CurrentPlacedBlock.ParentItem == this)
                    {
                        space.CurrentPlacedBlock = null;
                    }
                }
            }
            placedOnGrid = null;
        }

        public void AddObserver(IObserver observer)
        {
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }
        }

        public void RemoveObserver(IObserver observer)
        {
            observers.Remove(observer);
        }

        private void AlertObservers(string message)
        {
            foreach (IObserver observer in observers.ToArray())
            {
                observer.Alert(this, message);
            }
        }
    }
}
