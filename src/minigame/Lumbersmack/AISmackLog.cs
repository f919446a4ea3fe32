/*
 * Drives an AI player that presses A to smack incoming logs. The constructor hangs a detector
 * object under the player and registers this state as its collision handler. When a log enters the
 * detector, it sets a countdown from the log's distance and speed, then adds a random fudge that
 * grows as difficulty falls. OnUpdate counts down and reports A as hit once the countdown nears
 * zero.
 */
using player;
using shared;
using UnityEngine;

namespace minigame.Lumbersmack {
  public class AISmackLog : input.ai.State, IHaveCollisionProxy {
    private Transform playerObject;
    private float timeUntilAHit;
    private float fudgeMin, fudgeMax;
    public AISmackLog(Transform playerObject, PlayerProfile.PlayerType aiDifficulty) {
      string detectorPath = "Minigame/Lumbersmack/AILogDetector";
      this.playerObject = playerObject;
      GameObject detectorObj = ResourceLoader.Instantiate(detectorPath, false, playerObject);
      detectorObj.GetComponent<CollisionProxy>().RegisterHandler(this);
      timeUntilAHit = -1;
      // Fudge ranges in seconds: hard 0 to 0.035, medium 0.025 to 0.05, any other type 0.03 to
      // 0.08.
      fudgeMin = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0 : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.025f : 0.03f);
      fudgeMax = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.035f : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.05f : 0.08f);
    }

    public override bool OnUpdate(float dt, out input.ai.State[] nextStates) {
      base.OnUpdate(dt, out nextStates);
      isAButtonHit = false;
      // A negative timer means no log is pending, so the button stays released.
      if(timeUntilAHit >= 0) {
        timeUntilAHit -= dt;
        // Fires once less than one frame remains, and again on the next frame if the timer had not
        // yet gone negative.
        isAButtonHit = timeUntilAHit < dt;
      }
      return false;
    }

    public void HandleCollisionEnter(GameObject other, string args) {
      LumbersmackLog log = other.GetComponentOrThrow<LumbersmackLog>();
      Rigidbody logRB = other.GetComponentOrThrow<Rigidbody>();
      // Time is the horizontal distance from the player to the log's hit line divided by the log's
      // horizontal speed, made positive whatever direction the log moves.
      timeUntilAHit = Mathf.Abs((log.linePosition.x + log.transform.position.x - playerObject.transform.position.x) / logRB.velocity.x);
      // The range value is multiplied by core.Random.Sign(), and the result is clamped so the
      // timer never starts below zero.
      float fudge = core.Random.Range(fudgeMin, fudgeMax) * core.Random.Sign();
      timeUntilAHit = Mathf.Max(0, timeUntilAHit + fudge);
    }
    public void HandleCollisionExit(GameObject other, string args) { }
  }
}
