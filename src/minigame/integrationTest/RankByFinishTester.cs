/*
 * Tracks finishing order for five players. Each object entering the collider reports its player
 * index as finished. The five ranking fields are refreshed from the ranking list at start, after
 * every finish and once enough players have finished, and the fields and the flag are exposed for
 * test assertions.
 */
using player;
using UnityEngine;

namespace minigame.integrationTest
{
  public class RankByFinishTester : shared.CollisionBehaviour
  {
    [SerializeField] private float tieBuffer;
    
    public int ranking0;
    public int ranking1;
    public int ranking2;
    public int ranking3;
    public int ranking4;
    public bool haveEnoughPlayersFinished;
    
    private RankByFinish rankByFinish;
    
    public void Start()
    {
      rankByFinish = new RankByFinish(5, true, tieBuffer, OnEnoughPlayersFinished, OnPlayerFinished);
      UpdateRankings();
    }

    private void OnPlayerFinished(int playerIndex)
    {
      UpdateRankings();
    }

    private void OnEnoughPlayersFinished()
    {
      haveEnoughPlayersFinished = true;
      UpdateRankings();
    }

    protected override void HandleCollisionEnter(GameObject other)
    {
      int playerIndex = other.GetComponent<IHavePlayerIndex>().playerIndex;
      // Every finish reports the same fixed time value.
      rankByFinish.ReportFinish(playerIndex, 123.45f);
    }

    protected override void HandleCollisionExit(GameObject other)
    {
    }
    
    private void UpdateRankings()
    {
      ranking0 = rankByFinish.playerRankings[0];
      ranking1 = rankByFinish.playerRankings[1];
      ranking2 = rankByFinish.playerRankings[2];
      ranking3 = rankByFinish.playerRankings[3];
      ranking4 = rankByFinish.playerRankings[4];
    }
  }
}
