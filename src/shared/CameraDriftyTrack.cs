/*
 * Moves a camera container each physics step so it trails the target. It keeps a short history of
 * target positions and places the container behind the target, along the line from the oldest
 * remembered position. The distance comes from the min/max settings or from an optional normalized
 * value, and an offset in the target's own frame is added. With no history it snaps behind the
 * target's forward direction, unless frozen. Respawn and kill-plane events clear the history and
 * stop new positions being recorded.
 */
using minigame.BobsledRunGame;
using shared.objectWith;
using UnityEngine;

namespace shared
{
  public class CameraDriftyTrack : MonoBehaviour, IActOnRespawn
  {
    [SerializeField, Tooltip("If the camera would get closer to the target than this, it is shifted to this distance along the same look angle.")]
    float minDistance;
    [SerializeField, Tooltip("If the camera would get further from the target than this, it is shifted to this distance along the same look angle.")]
    float maxDistance;
    [SerializeField, Tooltip("If provided, min and max distance will be based on this value instead of directly on target positions. (Camera position itself will still track target.)")]
    INormalizedFloatContainer minMaxRange;
    [SerializeField, Tooltip("Previous target positions are remembered for this long. (Or, rather, they are deleted after at least this long.)")]
    float timeDelay;
    [SerializeField, Tooltip("Wrapper around the camera, so that the camera itself can maintain a consistent offset.")]
    Transform myCameraContainer;
    [SerializeField, Tooltip("The object whose movement should be ghosted, and the focus of the camera.")]
    Transform target;

    [SerializeField, Tooltip("A forced offset on top of the distance enforcement. Uses the target's rotation to act as a local position.")]
    Vector3 forcedLocalOffset;

    System.Collections.Generic.List<PastVector> targetPastPositions = new System.Collections.Generic.List<PastVector>();

    /// <summary>
    /// One remembered target position and how long it has been kept.
    /// </summary>
    class PastVector
    {
      public Vector3 position;
      public float lifetime;
      public PastVector(Vector3 position)
      {
        this.position = position;
        this.lifetime = 0;
      }
    }

    /// <summary>
    /// Once set to true by either event, nothing in this class clears it, so the history stays
    /// empty until another caller resets it.
    /// </summary>
    public bool ShouldNotCaptureNewPositions { private get; set; }
    bool ShouldFreezePositionImmediately { get; set; }

    public void FixedUpdate()
    {
      // Walks from newest to oldest. When an entry has outlived timeDelay, that entry and all
      // older ones before it are dropped.
      for (int index = targetPastPositions.Count - 1; index >= 0; --index)
      {
        targetPastPositions[index].lifetime += time.Time.deltaTime;
        if (targetPastPositions[index].lifetime > timeDelay)
        {
          targetPastPositions.RemoveRange(0, index + 1);
        }
      }

      if (targetPastPositions.Count > 0)
      {
        //The step is based on the older target
        Vector3 targetDelta = target.position - targetPastPositions[0].position;
        // Below 0.1 the direction would be unreliable, so the container keeps its last position.
        if (targetDelta.magnitude > 0.1f) //Prevent 0 running away
        {
          float distanceToUse;
          //Should we have minimum and maximum based on something else?
          if (minMaxRange != null && minMaxRange.Result != null)
          {
            // Linear blend between the limits. A normalized value of 0.5 with min 4 and max 8
            // gives 6.
            distanceToUse = (minMaxRange.Result.NormalizedValue) * (maxDistance - minDistance) + minDistance;
          }
          //We should base it off of the target's positions directly, then.
          else
          {
            distanceToUse = Mathf.Clamp(targetDelta.magnitude, minDistance, maxDistance);
          }
          //Go in the opposite direction, *distanceToUse* away from the target
          myCameraContainer.position = target.position - targetDelta.normalized * distanceToUse + target.TransformDirection(forcedLocalOffset);
        }
      }
      else if (!ShouldFreezePositionImmediately)
      {
        // With no history, sits minDistance directly behind the target's facing.
        myCameraContainer.position = target.position - target.transform.forward * minDistance + target.TransformDirection(forcedLocalOffset);
      }
      //Save this position for next time
      if (!ShouldNotCaptureNewPositions)
      {
        targetPastPositions.Add(new PastVector(target.position));
      }
      //Look at the target
      myCameraContainer.GetComponentInChildren<UnityEngine.Camera>().transform.LookAt(target);
    }

    public void OnRespawn(global::minigame.BobsledRunGame.BobsledRunCheckpoint respawnAt)
    {
      //Skip ghosting the camera if we just respawned.
      targetPastPositions.Clear();
      // Unlike the kill-plane case, the freeze flag is cleared. The empty history then makes the
      // container snap behind the target at its new spot.
      ShouldNotCaptureNewPositions = true;
      ShouldFreezePositionImmediately = false;
    }

    public void OnRespawnComplete()
    {
      //Respawn has finished.
    }

    public void OnPlayerHitKillPlane()
    {
      // The history is emptied and the freeze flag set, so the container stays where it was while
      // the player falls.
      targetPastPositions.Clear();
      ShouldNotCaptureNewPositions = true;
      ShouldFreezePositionImmediately = true;
    }
  }
}
