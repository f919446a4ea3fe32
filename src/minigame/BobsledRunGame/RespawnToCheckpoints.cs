/*
 * Numbers every checkpoint found under the given track segments, then handles a player hitting the
 * collider this object proxies for. A hit starts a coroutine sequence: hold the camera still and
 * fade the screen to black, teleport the player to the checkpoint after the highest one they
 * collided with, and flicker them while frozen. Listeners registered for that player's index are
 * told when the respawn starts and when it finishes. Initialize must run before any hit or
 * CheckpointByIndex call, because the checkpoint list is only created there.
 */
using System.Collections;
using System.Collections.Generic;
using core;
using shared;
using shared.move;
using UnityEngine;

namespace minigame.BobsledRunGame
{
  public class RespawnToCheckpoints : MonoBehaviour, IHaveCollisionProxy
  {
    static CoroutineLerps.LerpFunction<float> ry;
    static CoroutineLerps.LerpFunction<float> rz;
    List<BobsledRunCheckpoint> checkpoints;
    /// <summary>
    /// Players partway through a respawn. An entry is added on the first hit and removed only at
    /// the end of DoRespawnSequence, so repeat hits in between are ignored.
    /// </summary>
    private List<GameObject> currentlyProcessingColliders = new List<GameObject>();
    /// <summary>
    /// The outer index is the player index. Inner lists are created on demand by
    /// RegisterForRespawnAlert.
    /// </summary>
    List<List<IActOnRespawn>> respawnWantersByPlayer = new List<List<IActOnRespawn>>();

    public BobsledRunCheckpoint CheckpointByIndex(int index)
    {
      // Out-of-range indexes snap to the nearest end. With 5 checkpoints, 7 returns checkpoint 4
      // and -1 returns checkpoint 0.
      index = Mathf.Clamp(index, 0, checkpoints.Count - 1);
      return checkpoints[index];
    }

    /// <summary>
    /// Read only here: after the fade-out, to skip the respawn, and after the flicker, to keep
    /// steering off.
    /// </summary>
    public bool IsGameOver { private get; set; }

    public void RegisterForRespawnAlert(IActOnRespawn wanter, int playerIndex)
    {
      // Pads the outer list up to this index. Registering player 2 while no lists exist adds three
      // empty lists.
      for(; playerIndex >= respawnWantersByPlayer.Count; )
      {
        respawnWantersByPlayer.Add(new List<IActOnRespawn>());
      }
      respawnWantersByPlayer[playerIndex].Add(wanter);
    }

    void UnregisterAllForRespawnAlert()
    {
      for (int index = 0; index < respawnWantersByPlayer.Count; ++index)
      {
        respawnWantersByPlayer[index].Clear();
      }
      respawnWantersByPlayer.Clear();
    }

    public void Initialize(params GameObject[] trackSegments)
    {
      checkpoints = new List<BobsledRunCheckpoint>();
      IsGameOver = false;
      foreach (var trackSegment in trackSegments)
      {
        var theseAreCheckpoints = trackSegment.GetComponentsInChildren<BobsledRunCheckpoint>();
        for (var index = 0; index < theseAreCheckpoints.Length; index++)
        {
          // Indexes run on across segments in the order given. If the first segment holds 3
          // checkpoints, the second segment's checkpoints start at 3.
          theseAreCheckpoints[index].Value = checkpoints.Count;
          checkpoints.Add(theseAreCheckpoints[index]);
        }
      }
    }

    public void OnDestroy()
    {
      // Stopping the coroutines first means no running respawn sequence calls a listener after the
      // lists are cleared.
      StopAllCoroutines();
      //Clear anything registered with us, so we don't try to act on it when it's been destroyed.
      UnregisterAllForRespawnAlert();
    }

    public void HandleCollisionEnter(GameObject playerObject, string args)
    {
      //ignore multiple colliders - we sometimes get multiple hits as player bounces off stalagmite
      if (currentlyProcessingColliders.Contains(playerObject))
      {
        return;
      }
      currentlyProcessingColliders.Add(playerObject);
      playerObject.GetComponentInChildren<Animator>().SetBool("IsFlailing", true);
      playerObject.GetComponent<BobsledRunPlayer>().OnHitKillPlane();
      StartCoroutine(DoRespawnSequence(playerObject));
    }

    public void HandleCollisionExit(GameObject other, string args)
    {

    }

    IEnumerator DoRespawnSequence(GameObject player)
    {
      // The fade-out finishes, about 1.9 seconds in total, before the game-over check and the
      // move.
      yield return StartCoroutine(AnimateFadeOut(player));

      if(IsGameOver)
      {
        //Don't respawn if the race is completed by this hitting a kill plane.
        yield break;
      }

      //Basically, just respawn to the next checkpoint after the highest current.
      int targetCheckpoint = player.GetComponent<TrackHighestCollidedCheckpoint>().HighestCollidedCheckpointIndex;
      // Valid values run from 0 to the last checkpoint index. A tracker still at -1, meaning no
      // checkpoint reached, lands here.
      if (targetCheckpoint >= checkpoints.Count || targetCheckpoint < 0)
      {
        throw new System.InvalidOperationException(string.Format("Tried to respawn to checkpoint #{0}, but couldn't!", targetCheckpoint));
      }
      // With 6 checkpoints, a highest index of 2 respawns at checkpoint 3, and 5, the last,
      // respawns at checkpoint 5 itself.
      BobsledRunCheckpoint target = checkpoints[targetCheckpoint == checkpoints.Count - 1 ? targetCheckpoint : targetCheckpoint + 1];
      Transform respawnPoint = target.GetRespawnPoint();
      player.transform.position = respawnPoint.position;
      player.transform.rotation = respawnPoint.rotation;
      yield return StartCoroutine(AnimateRespawnIn(player, target));

      currentlyProcessingColliders.Remove(player);
    }

    IEnumerator AnimateFadeOut(GameObject playerObject)
    {
      var player = playerObject.GetComponent<BobsledRunPlayer>();
      // The lock holds the camera in place while the player falls. It is removed once the screen
      // is fully faded.
      var cameraLock = player.MyCamera.gameObject.AddComponent<LockPosition>();
      cameraLock.Initialize(true, true, true);
      CanvasGroup fadeOutCanvasGroup = player.MyCamera.gameObject.GetComponentInChildren<CanvasGroup>();
      yield return new WaitForSeconds(1.2f);
      // Waits 1.2 s, then raises the overlay alpha from 0 to 1 over 0.7 s.
      yield return StartCoroutine(Coroutines.LerpArbitrary<float>((f) => fadeOutCanvasGroup.alpha = f, 0.0f, 1.0f, true, 0.7f, CoroutineLerps.Linear));
      Object.Destroy(cameraLock);
    }

    IEnumerator AnimateRespawnIn(GameObject playerObject, BobsledRunCheckpoint respawnAt)
    {
      var player = playerObject.GetComponent<BobsledRunPlayer>();

      var playerRigidbody = playerObject.GetComponent<Rigidbody>();
      playerRigidbody.velocity = Vector3.zero;
      // Velocity is cleared and the body made kinematic, so the player stays at the respawn point
      // through the flicker.
      playerRigidbody.isKinematic = true;

      var fadeOutCanvasGroup = player.MyCamera.gameObject.GetComponentInChildren<CanvasGroup>();
      // This fade is not awaited, so its 0.3 s fade-in runs alongside the flicker.
      StartCoroutine(Coroutines.LerpArbitrary<float>((f) => fadeOutCanvasGroup.alpha = f, 1.0f, 0.0f, true, 0.3f, CoroutineLerps.Linear));

      //Tell everything to respawn
      foreach(var respawnWanter in respawnWantersByPlayer[player.playerIndex])
      {
        respawnWanter.OnRespawn(respawnAt);
      }

      var steerComponent = playerObject.GetComponent<Steer>();
      steerComponent.enabled = false;
      var playerRenderers = playerObject.GetComponentsInChildren<SkinnedMeshRenderer>();
      // Four cycles of 0.15 s hidden and 0.2 s visible keep the player frozen for about 1.4 s.
      for(int i = 0; i < 4; ++i)
      {
        foreach(var r in playerRenderers)
        {
          r.enabled = false;
        }
        yield return new WaitForSeconds(0.15f);
        foreach (var r in playerRenderers)
        {
          r.enabled = true;
        }
        yield return new WaitForSeconds(0.2f);
      }

      playerRigidbody.isKinematic = false;
      // If the race ended during the respawn, physics comes back but steering stays off.
      if (!IsGameOver)
      {
        steerComponent.enabled = true;
      }

      //Tell everything the respawn is complete
      foreach (var respawnWanter in respawnWantersByPlayer[player.playerIndex])
      {
        respawnWanter.OnRespawnComplete();
      }
    }
  }
}
