/*
 * Drives an AI player's stick in a pick-a-group round. On each new selection it picks a group by
 * how many cupcakes it holds, then after a random delay holds the direction that matches that
 * group. The constructor fixes a per-instance preference and a set of rounds where the AI picks at
 * random instead, both shaped by difficulty, and registers OnUpdate with the game updater. Dispose
 * unregisters it and Undispose registers it again.
 */
using input.ai;
using System;
using System.Collections.Generic;
using System.Linq;
using time;
using UnityEngine;

namespace minigame.MindGamesGame
{
    using PlayerType = player.PlayerProfile.PlayerType;

    public class MindGamesAI : State
    {
        private PlayerType aiDifficulty;
        private TargetChoice targetChoice;
        private bool hasBeenDisposed;
        private float timeToVisiblyWait;
        private Vector2 chosenInput;
        private List<int> roundNumbersToMixItUp = new List<int>();

        public MindGamesAI(PlayerType aiDifficulty)
        {
            this.aiDifficulty = aiDifficulty;
            int targetChoiceCalc = core.Random.Range(0, 4);
            // A roll of 0 gives Lowest; rolls 1 to 3 become enum values 2 to 4, skipping 1.
            targetChoice = targetChoiceCalc > 0 ? (TargetChoice)(targetChoiceCalc + 1) : TargetChoice.Lowest;
            // Easy never aims for the largest group, and hard never aims for the smallest.
            if (aiDifficulty == PlayerType.AI_Easy && targetChoice == TargetChoice.Highest)
            {
                targetChoice = TargetChoice.HighestPlusMiddle;
            }
            else if (aiDifficulty == PlayerType.AI_Hard && targetChoice == TargetChoice.Lowest)
            {
                targetChoice = TargetChoice.LowestPlusMiddle;
            }
            core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);
            // The count is a random base plus 4 for hard, plus 2 for medium and minus 2 otherwise.
            // A count of zero or less adds no rounds, and repeated round numbers leave fewer
            // distinct rounds.
            for (int i = core.Random.Range(0, 3) + (aiDifficulty == PlayerType.AI_Hard ? 4 : (aiDifficulty == PlayerType.AI_Medium ? 2 : -2)); i > 0; --i)
            {
                roundNumbersToMixItUp.Add(core.Random.Range(1, 11));
            }
        }
        ~MindGamesAI()
        {
            Dispose();
        }
        public override void Dispose()
        {
            // The flag ensures the unregister happens only once, whether Dispose is called from
            // code or from the finalizer.
            if (!hasBeenDisposed)
            {
                base.Dispose();
                core.Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
                hasBeenDisposed = true;
            }
        }
        public override void Undispose()
        {
            if (hasBeenDisposed)
            {
                base.Undispose();
                core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);
                hasBeenDisposed = false;
            }
        }

        public void StartNewSelection(List<MindGamesGroup_base> options, int roundNumber)
        {
            if (options == null || options.Count == 0)
            {
                return;
            }
            verticalInput = 0;
            horizontalInput = 0;
            chosenInput = Vector2.zero;
            // Delay before the input shows; its upper bound shrinks with difficulty, from 3s for
            // easy to 1.8s for hard.
            timeToVisiblyWait = core.Random.Range(.8f, aiDifficulty == PlayerType.AI_Hard ? 1.8f : (aiDifficulty == PlayerType.AI_Medium ? 2.5f : 3f));

            // Options must be MindGameGroup instances; they are sorted by cupcake count, fewest
            // first.
            List<MindGamesGroup_base> orderedOptions = new List<MindGamesGroup_base>(options.OrderBy(option => (option as MindGameGroup).NumObjects));
            // With 3 options, Lowest (0) maps to 0, the middle choices (2 and 3) to 1, and Highest
            // (4) to 2. Otherwise, dividing by 3 maps Lowest and LowestPlusMiddle to 0 and the
            // other two to 1.
            int choice = (int)targetChoice / (options.Count == 3 ? 2 : 3); // 2 if there are 3 options (RPS), otherwise 3
            if (roundNumbersToMixItUp.Contains(roundNumber)) // Mix it up, if lucky
            {
                int newChoice;
                do
                {
                    newChoice = core.Random.Range(0, orderedOptions.Count);
                } while (newChoice == choice);
                choice = newChoice;
            }
            // Maps the chosen group back to its slot in the unsorted list: the first option is
            // left, the second is right and any other is up.
            chosenInput = orderedOptions[choice].Equals(options[0]) ? Vector2.left : (orderedOptions[choice].Equals(options[1]) ? Vector2.right : Vector2.up);
        }

        private void OnUpdate(float dt)
        {
            State[] nextStates;
            base.OnUpdate(dt, out nextStates);
            if (chosenInput == Vector2.zero)
            {
                return;
            }
            // Input stays zero until the delay runs out, and from then on the chosen direction is
            // held.
            timeToVisiblyWait -= dt;
            if (timeToVisiblyWait < 0)
            {
                horizontalInput = chosenInput.x;
                verticalInput = chosenInput.y;
            }
        }

        private enum TargetChoice
        {
            Lowest = 0,
            LowestPlusMiddle = 2,
            HighestPlusMiddle = 3,
            Highest = 4,
        }
    }
}
