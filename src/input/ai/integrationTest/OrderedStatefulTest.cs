/*
 * Builds an ordered state machine with one heuristic per target collider. A heuristic holds when
 * its target's bounds overlap any toggle region, and when chosen it produces an aiming state that
 * rotates the rotation object toward that target. Each aiming state also becomes the fake player's
 * input source and, once on target, publishes the target in aimedAtTarget. That field is cleared
 * in every LateUpdate, so it reflects only what happened during the current frame's Update.
 */
using System.Collections.Generic;
using core;
using minigame.integrationTest;
using player;
using UnityEngine;

namespace input.ai.integrationTest
{
  public class OrderedStatefulTest : MonoBehaviour
  {
    [SerializeField][Tooltip("When a target object is in one of these regions, it will evaluate to true.")] private Collider[] toggleRegions;
    [SerializeField][Tooltip("In order, these target objects will be aimed it if within a toggleRegion.")] private Collider[] targetObjects;
    [SerializeField] private Transform rotationObject;
    [SerializeField] private Vector3 axisOfRotation;
    [SerializeField] private float angleTolerance;
    [SerializeField] private float angleDelta;
    [SerializeField] private float startDelay;
    [SerializeField] private PlayerInputFake forGettingPlayerProfile;
    
    private StayAimedAt stayAimedAt;
    private OrderedStateful stateMachine;
    [HideInInspector] public GameObject aimedAtTarget;
    
    public void Awake()
    {
      List<OrderedStateful.Heuristic> heuristics = new List<OrderedStateful.Heuristic>();
      for (int i = 0; i < targetObjects.Length; i++)
      {
        // Copied into a loop-local variable so that each closure captures its own collider rather
        // than the shared loop index.
        Collider current = targetObjects[i];
        heuristics.Add(new OrderedStateful.Heuristic(
          () =>
          {
            for (int j = 0; j < toggleRegions.Length; ++j)
            {
              if (current.bounds.Intersects(toggleRegions[j].bounds))
              {
                return true;
              }
            }

            return false;
          },
          () =>
          {
            var toReturn = new List<State>();

            stayAimedAt = new StayAimedAt(
              null,
              () => rotationObject.up,
              () => current.transform.position - rotationObject.position,
              axisOfRotation,
              angleTolerance,
              angleDelta,
              false,
              false,
              (StayAimedAt aim) => aimedAtTarget = current.gameObject);

            toReturn.Add(stayAimedAt);
            
            forGettingPlayerProfile.playerProfile.SetInputSource(stayAimedAt, PlayerProfile.PlayerType.AI_Easy);
            return toReturn;
          }));
      }

      stateMachine = new OrderedStateful(forGettingPlayerProfile.playerProfile, PlayerProfile.PlayerType.AI_Easy, heuristics);
    }
    
    public void Update()
    {
      startDelay -= time.Time.deltaTime;
      if (startDelay <= 0f)
      {
        // Keeps being called every frame once the delay has elapsed, not just once.
        stateMachine.OnMinigameStart();
      }
    }

    public void LateUpdate()
    {
      aimedAtTarget = null;
    }
  }
}
