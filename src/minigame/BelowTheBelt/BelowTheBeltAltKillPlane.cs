/*
 * Catches objects that fall into this trigger volume and either removes them or sends a player
 * back to a checkpoint. Objects whose names are listed are left alone, and anything without a
 * TrackHighestCollidedCheckpoint in its children is destroyed. A player is told it hit the plane,
 * and then a coroutine waits, teleports it near its highest checkpoint, freezes its rigidbody
 * while the mesh blinks, and returns control through BelowTheBeltAltPlayer's respawn callbacks.
 * Initialize must supply the checkpoint list before any player can fall in.
 */
using System.Collections;
using System.Collections.Generic;
using core;
using minigame.BobsledRunGame;
using player;
using shared;
using shared.objectWith;
using UnityEngine;

// Rigging: if objects with specified names enter the kill plane, they are ignored.
namespace minigame.BelowTheBelt
{
    public class BelowTheBeltAltKillPlane : CollisionBehaviour
    {
        /// <summary>
        /// Read only when a respawn coroutine starts. A player who falls after this is set is never
        /// moved back and stays in its respawning state.
        /// </summary>
        public bool IsGameOver { private get; set; }

        private List<Int> checkpoints;

        [SerializeField]
        private List<string> ignoreObjectsNamed;

        public void Initialize(List<Int> checkpoints)
        {
            this.checkpoints = checkpoints;
        }

        protected override void HandleCollisionEnter(GameObject other)
        {
            var collidedCheckpointTracker = other.GetComponentInChildren<TrackHighestCollidedCheckpoint>();
            if (ignoreObjectsNamed.Contains(other.name))
            {
                return;
            }
            else if (collidedCheckpointTracker == null)
            {
                GameObject.Destroy(other);
                return;
            }

            other.GetComponent<BelowTheBeltAltPlayer>().OnHitKillPlane();

            StartCoroutine(DoRespawnSequence(collidedCheckpointTracker));
        }

        protected override void HandleCollisionExit(GameObject other) { }

        private IEnumerator DoRespawnSequence(TrackHighestCollidedCheckpoint playerObject)
        {
            if (IsGameOver)
            {
                yield break;
            }

            yield return new WaitForSeconds(1.5f);

            int targetCheckpoint = playerObject.HighestCollidedCheckpointIndex;
            if (
                targetCheckpoint >= checkpoints.Count
                || targetCheckpoint < 0
            )
            {
                throw new System.InvalidOperationException($"Tried to respawn to checkpoint #{targetCheckpoint}, but couldn't!");
            }

            // Respawns one checkpoint past the highest one touched, clamped to the last. With five
            // checkpoints, index 2 sends the player to checkpoints[3], and index 4 stays at
            // checkpoints[4].
            var target = checkpoints[
                targetCheckpoint == checkpoints.Count - 1 ?
                    targetCheckpoint :
                    targetCheckpoint + 1
            ];

            playerObject.transform.position = target.transform.position;

            Rigidbody playerRigidbody = playerObject.GetComponent<Rigidbody>();
            playerRigidbody.velocity = Vector3.zero;
            // Kinematic keeps the player from falling during the blink. It is released only after
            // the four blinks, which take about 1.4 seconds (4 × (0.15 + 0.2)).
            playerRigidbody.isKinematic = true;

            playerObject.GetComponent<BelowTheBeltAltPlayer>().OnRespawnBeforeMove();
            SkinnedMeshRenderer playerRenderer = playerObject.GetComponentInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < 4; i++)
            {
                playerRenderer.enabled = false;
                yield return new WaitForSeconds(0.15f);
                playerRenderer.enabled = true;
                yield return new WaitForSeconds(0.2f);
            }
            playerRigidbody.isKinematic = false;
            playerObject.GetComponent<BelowTheBeltAltPlayer>().OnRespawnAfterMove();

            yield break;
        }
    }
}
