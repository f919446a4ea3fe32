/*
 * Records the highest checkpoint index this body has touched, read from the other object's Int
 * component. It either keeps the maximum ever touched or, in sequential mode, moves up only one
 * index at a time.
 */
using System;
using core;
using shared;
using shared.objectWith;
using UnityEngine;

namespace minigame.BobsledRunGame
{
  public class TrackHighestCollidedCheckpoint : CollisionBehaviour
  {
    [SerializeField]
    private bool shouldRequireSequential;

    public int HighestCollidedCheckpointIndex { get; private set; }

    public void Reset(int forcedValue = -1)
    {
      HighestCollidedCheckpointIndex = forcedValue;
    }

    protected override void HandleCollisionEnter(GameObject other)
    {
      var checkpoint = other.GetComponent<Int>();
      if (!shouldRequireSequential)
      {
        HighestCollidedCheckpointIndex = Math.Max(HighestCollidedCheckpointIndex, checkpoint.Value);
      }
      else if(HighestCollidedCheckpointIndex == checkpoint.Value - 1)
      {
        HighestCollidedCheckpointIndex = checkpoint.Value;
      }
    }

    protected override void HandleCollisionExit(GameObject other)
    {
      //We ignore this.
    }
  }
}
