/*
 * Drives a computer player in the cupcake round by producing directional input. Each round the
 * controller calls PromptForSelection with the correct plate and the delay until the lights come
 * on, and that call picks a plate and a press time. OnUpdate is registered with the game updater
 * from construction until Dispose. It counts that time down and emits one frame of input. It also
 * drains, one per frame, a snapshot of the scene's cupcakes, randomly adding some to a memory list
 * that speeds up reaction when the target is among them.
 */
using core;
using input.ai;
using player;
using System.Collections.Generic;
using time;
using UnityEngine;

namespace minigame.MindGamesGame
{
    public class MindGamesAltAI : State
    {
        public MindGamesAltAI(PlayerProfile.PlayerType aiDifficulty)
        {
            this.aiDifficulty = aiDifficulty;

            // Odds by difficulty.
            correctSelectionOdds = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.9f : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.7f : 0.5f);
            // memoryOdds is the chance that a cupcake checked in OnUpdate gets remembered. Past
            // targets triple it, so Hard reaches 0.75 for them.
            memoryOdds = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.25f : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.125f : 0.05f);

            // Reaction time by difficulty.
            minReactTime = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.4f : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.6f : 0.8f);
            maxReactTime = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.9f : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 1.2f : 1.5f);

            // Fixed at every difficulty: about one prompt in twenty becomes a press before the
            // lights.
            foulOdds = 0.05f;
            Game.Instance.Updater.RegisterForUpdate(OnUpdate);
        }

        ~MindGamesAltAI()
        {
            Dispose();
        }

        public override void Dispose()
        {
            // The flag pairs each unregister with one register, so OnUpdate is never removed twice
            // or added twice.
            if (!hasBeenDisposed)
            {
                base.Dispose();
                Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
                hasBeenDisposed = true;
            }
        }

        public override void Undispose()
        {
            if (hasBeenDisposed)
            {
                base.Undispose();
                Game.Instance.Updater.RegisterForUpdate(OnUpdate);
                hasBeenDisposed = false;
            }
        }

        public void PromptForSelection(int correctChoice, float delayUntilLightsOn, float normalizedRoundNum, GameObject currentTarget)
        {
            // A random pick can also land on the correct plate, so the direct odds are lowered to
            // compensate. For Hard: 1 - 0.1 * 1.5 = 0.85 direct, and if the random pick spreads
            // evenly over three values, 0.15 / 3 = 0.05 more gives the intended 0.9. Easy gives
            // 0.25 + 0.25 = 0.5.
            float oddsOfCorrect = 1f - (1f - correctSelectionOdds) * 3 / 2;
            if (oddsOfCorrect > core.Random.Range(0f, 1f))
            {
                selection = correctChoice;
            }
            else
            {
                selection = core.Random.Range(0, 3);
            }

            // Foul.
            if (foulOdds > core.Random.Range(0f, 1f))
            {
                // A foul presses at least 1 s in but 0.1 s before the lights, so the controller
                // sees the plates still dark.
                timeUntilSelection = core.Random.Range(1f, delayUntilLightsOn - 0.1f);
            }
            else
            {
                // The later the round, the likelier they're going to take a while to select.
                bool isRemembered = rememberedCupcakes.Contains(currentTarget);
                // Example: on Medium at round 6 of 12 (0.25 after squaring), an unremembered
                // target waits 0.6 to 1.2 s times 1.25, which is 0.75 to 1.5 s after the lights. A
                // remembered one waits 0.3 to 0.6 s, with no round penalty.
                timeUntilSelection = delayUntilLightsOn + core.Random.Range(minReactTime, maxReactTime) * (isRemembered ? 0.5f : 1f) * (isRemembered ? 1 : 1f + Mathf.Pow(normalizedRoundNum, 2));
            }

            // Each prompt replaces the queue with the cupcakes found now, and OnUpdate examines
            // them one per frame.
            allCupcakes = new Queue<CupcakeTag>(Object.FindObjectsOfType<CupcakeTag>());
        }

        public void OnUpdate(float dt)
        {
            // Both axes are reset every frame, so a selection reaches the reader as a press
            // lasting a single frame.
            verticalInput = 0;
            horizontalInput = 0;

            // Count down until the selection is made.
            if (timeUntilSelection >= 0)
            {
                // Only start keeping track once the timer is started.
                timeUntilSelection -= dt;

                // If it's time to select something, record the new value.
                if (timeUntilSelection < 0)
                {
                    // The timer has just crossed below zero and stays negative, so this fires once
                    // per prompt. A selection of 0 presses left, 1 presses right, and any other
                    // value presses up.
                    if (selection == 0) horizontalInput = -1f;
                    else if (selection == 1) horizontalInput = 1f;
                    else verticalInput = 1f;
                }
            }

            // Track remembered cupcakes.
            if (allCupcakes.Count > 0)
            {
                var cupcake = allCupcakes.Dequeue();
                if (!rememberedCupcakes.Contains(cupcake.gameObject))
                {
                    // Remember things that were already the target.
                    if (memoryOdds * (cupcake.HasBeenTarget ? 3 : 1) > core.Random.Range(0f, 1f))
                        rememberedCupcakes.Add(cupcake.gameObject);
                }
            }
        }

        private PlayerProfile.PlayerType aiDifficulty;
        private bool hasBeenDisposed = false;
        private float correctSelectionOdds;
        private float memoryOdds;
        private float minReactTime, maxReactTime;
        private float foulOdds;

        /// <summary>
        /// A value of -1 means no press is pending, because OnUpdate counts down only from zero or
        /// above.
        /// </summary>
        private float timeUntilSelection = -1;
        private int selection = -1;
        private List<GameObject> rememberedCupcakes = new List<GameObject>();
        private Queue<CupcakeTag> allCupcakes = new Queue<CupcakeTag>();
    }
}
