using System.Collections;
using System.Collections.Generic;
using core.command;
using player;
using shared.move;
using UnityEngine;

namespace minigame.Lootenanny
{
    /// <summary>
    /// One player's side of the loot game: a cursor (Movement2D and Pickupper on one child) that
    /// carries items from the player's queue to the grid or the trash, B turning the held item.
    /// The score is the value of everything on the grid when the game ends.
    /// </summary>
    public class LootenannyPlayer : MinigamePlayer
    {
        private Movement2D cursorMovement;
        private Pickupper pickupper;
        private LootenannyQueue queue;
        private LootenannyItemCanvas itemCanvas;
        private ICommand rotateCommand;
        private bool isInputEnabled;

        public LootenannyGrid Grid { get; private set; }

        public LootenannyTrash Trash { get; private set; }

        public LootenannyQueue Queue
        {
            get { return queue; }
        }

        public LootenannyItem HeldItemCurrent { get; set; }

        /// <summary>
        /// items: the templates this player's queue brings in, in order (copied, so later changes to
        /// the list do not reach this player).
        /// </summary>
        public void Initialize(PlayerProfile playerProfile, List<GameObject> items)
        {
            Initialize(playerProfile);
            Grid = GetComponentInChildren<LootenannyGrid>();
            Trash = GetComponentInChildren<LootenannyTrash>();
            queue = GetComponentInChildren<LootenannyQueue>();
            itemCanvas = GetComponentInChildren<LootenannyItemCanvas>(true);
            pickupper = GetComponentInChildren<Pickupper>();
            cursorMovement = pickupper.GetComponent<Movement2D>();

            cursorMovement.Initialize(playerProfile);
            pickupper.Initialize(playerProfile);
            queue.Initialize(new List<GameObject>(items), itemCanvas, playerProfile.PlayerIndex);
            rotateCommand = new ExecuteCommandPausable(RotateHeldItem);
        }

        public void OnIntroStart()
        {
            EnableInput();
        }

        public void OnIntroEnd()
        {
            DisableInput();
        }

        public override void OnGameStart()
        {
            EnableInput();
            queue.StartFeeding();
        }

        public override void OnGameEnd()
        {
            DisableInput();
            queue.StopFeeding();
        }

        protected override void EnableInput()
        {
            if (isInputEnabled)
            {
                return;
            }
            isInputEnabled = true;
            cursorMovement.EnableMovement();
            pickupper.EnableMovement();
            playerProfile.OnBButtonHit.Add(rotateCommand);
        }

        public override void DisableInput()
        {
            if (!isInputEnabled)
            {
                return;
            }
            isInputEnabled = false;
            cursorMovement.DisableMovement();
            pickupper.DisableMovement();
            playerProfile.OnBButtonHit.Remove(rotateCommand);
        }

        private void RotateHeldItem()
        {
            if (HeldItemCurrent != null)
            {
                HeldItemCurrent.Rotate();
            }
        }

        /// <summary>
        /// Counts up the grid's value, then reports (score, playerIndex).
        /// </summary>
        public IEnumerator AnimateScore(core.Callbacks.VInts onScoreCounted)
        {
            int score = Grid.GetScore();
            yield return new WaitForSeconds(1f);
            onScoreCounted(score, playerIndex);
        }
    }
}
