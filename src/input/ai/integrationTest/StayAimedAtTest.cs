/*
 * After a start delay, creates a single aiming state that turns the rotation object's up vector
 * toward the target, makes it the fake player's input source and updates it each frame. Its
 * on-target callback sets isOnTarget, and LateUpdate clears it. The flag is therefore true only in
 * frames where the callback fired during Update.
 */
using minigame.integrationTest;
using player;
using UnityEngine;

namespace input.ai.integrationTest
{
  public class StayAimedAtTest : MonoBehaviour
  {
    [SerializeField] private Transform rotationObject;
    [SerializeField] private Transform targetObject;
    [SerializeField] private Vector3 axisOfRotation;
    [SerializeField] private float angleTolerance;
    [SerializeField] private float angleDelta;
    [SerializeField] private float startDelay;
    [SerializeField] private PlayerInputFake forGettingPlayerProfile;

    private StayAimedAt stayAimedAt;
    [HideInInspector] public bool isOnTarget;

    public void Update()
    {
      startDelay -= Time.deltaTime;
      if (startDelay <= 0)
      {
        if (stayAimedAt == null)
        {
          stayAimedAt = new StayAimedAt(null, () => rotationObject.up, () => targetObject.position - rotationObject.position,
            axisOfRotation, angleTolerance, angleDelta, false, false, (StayAimedAt aim) => isOnTarget = true);
          forGettingPlayerProfile.playerProfile.SetInputSource(stayAimedAt, PlayerProfile.PlayerType.AI_Easy);
        }

        State[] states;
        stayAimedAt.OnUpdate(Time.deltaTime, out states);
      }
    }
    
    public void LateUpdate()
    {
      isOnTarget = false;
    }
  }
}
