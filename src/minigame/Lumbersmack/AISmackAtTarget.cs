using player;

namespace minigame.Lumbersmack {
  /// <summary>
  /// A computer player of the alt: presses A once a round, when the time counted past the round's
  /// target reaches an offset drawn at random for each press (within 0.1s either way for hard,
  /// 0.25s for medium and 0.5s for others), and holds it until there is nothing to press.
  /// </summary>
  public class AISmackAtTarget : input.ai.State {
    private core.Callbacks.Float getTimePastTarget;
    private float maxOffset;
    private float offset;

    /// <summary>
    /// getTimePastTarget gives NaN while no round is being counted.
    /// </summary>
    public AISmackAtTarget(core.Callbacks.Float getTimePastTarget, PlayerProfile.PlayerType aiDifficulty) {
      this.getTimePastTarget = getTimePastTarget;
      maxOffset = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.1f : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.25f : 0.5f);
      offset = core.Random.Range(-maxOffset, maxOffset);
    }

    public override bool OnUpdate(float dt, out input.ai.State[] nextStates) {
      base.OnUpdate(dt, out nextStates);
      float timePastTarget = getTimePastTarget();
      if(float.IsNaN(timePastTarget)) {
        isAButtonHit = false;
      }
      else if(!isAButtonHit && timePastTarget >= offset) {
        isAButtonHit = true;
        offset = core.Random.Range(-maxOffset, maxOffset);
      }
      return false;
    }
  }
}
