/*
 * After a start delay, builds one movement AI that steers this transform toward the target and
 * installs it as the input source of the fake player's profile. It then advances that AI every
 * frame. The AI is created on the first frame past the delay and reused afterwards, so its
 * progress carries across frames.
 */
using minigame.integrationTest;
using player;
using UnityEngine;

namespace input.ai.integrationTest
{
  public class GoToPosAndDoTest : MonoBehaviour
  {

    [SerializeField] private Transform target;
    [SerializeField] private float normalizedMoveSpeed = 1f;
    [SerializeField] private float tolerance;
    [SerializeField] private Vector3 horizAxis;
    [SerializeField] private Vector3 vertAxis;
    [SerializeField] private float startDelay;
    [SerializeField] private PlayerInputFake forGettingPlayerProfile;

    private GoToPosAndDoThing goToPosAndDo;
      
    public void Update()
    {
      startDelay -= Time.deltaTime;
      if (startDelay <= 0)
      {
        if (goToPosAndDo == null)
        {
          goToPosAndDo = new GoToPosAndDoThing(null, transform, target, null, tolerance, GoToPosAndDoThing.PressA, normalizedMoveSpeed, horizAxis, vertAxis, () => this.transform.position.x < -3f);
          forGettingPlayerProfile.playerProfile.SetInputSource(goToPosAndDo, PlayerProfile.PlayerType.AI_Easy);
        }

        State[] states;
        goToPosAndDo.OnUpdate(Time.deltaTime, out states);
      }
    }
  }
}
