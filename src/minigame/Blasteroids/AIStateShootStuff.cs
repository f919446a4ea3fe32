/*
 * AI state that presses B when a single 5-unit ray along the player's up direction meets a
 * DestroyAfterMultipleCollisions object or a BlasteroidsPlayer, limited by a cooldown set by
 * difficulty.
 */
using core;
using input.ai;
using minigame.common;
using player;
using shared;
using UnityEngine;

namespace minigame.Blasteroids
{
    public class AIStateShootStuff : State
    {
        public AIStateShootStuff(Transform playerObject, PlayerProfile.PlayerType aiDifficulty)
        {
            shootCaster = new Raycaster(playerObject, ShouldShoot, null);
            shootCaster.AddRay(Vector3.zero, Vector3.up, 5f);

            // Seconds between shots: 0.25 for hard, 0.35 for medium and 0.65 for easy. The timer
            // starts full, so the first shot waits that long.
            shootFrequency = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.25f : (
                    aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.35f : 0.65f);

            currentShotTimer = shootFrequency;
        }

        private Raycaster shootCaster;

        private float shootFrequency;
        private float currentShotTimer;

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);

            GameObject[] detected;
            bool? didDetect;
            didDetect = shootCaster.Evaluate(out detected);
            // B is true for one update per shot. Adding the period to the timer keeps any
            // overshoot, so on hard a timer at -0.05 fires and returns to 0.2. The timer stops at
            // or below zero while nothing is seen, so the next sighting fires at once.
            isBButtonHit = didDetect != null && (bool)didDetect && currentShotTimer <= 0f;

            if (isBButtonHit)
            {
                currentShotTimer += shootFrequency;
            }
            else if (currentShotTimer > 0f)
            {
                currentShotTimer -= dt;
            }

            return false;
        }

        private static bool ShouldShoot(GameObject detected)
        {
            bool isPowerUp = detected.GetComponent<shared.DestroyAfterMultipleCollisions>() != null;
            if(isPowerUp)
            {
                return true;
            }

            BlasteroidsPlayer isThisMe = detected.GetComponent<BlasteroidsPlayer>() as BlasteroidsPlayer;

            return isThisMe != null;
        }
    }
}
