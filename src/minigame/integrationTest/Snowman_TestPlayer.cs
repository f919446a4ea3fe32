/*
 * Initializes a snowman island player from test character data with a fresh score box. Unless
 * animate-out is allowed, it stops all coroutines on every snowman in the scene on every frame.
 */
using UnityEngine;
using minigame.SnowmanIsAnIsland;
using player;
using core;

namespace minigame.integrationTest
{
  public class Snowman_TestPlayer : MonoBehaviour
  {
    [SerializeField] private SnowmanIsAnIslandPlayer myPlayer;
    [SerializeField][Tooltip("If true for all players in the scene, snowfriends will be allowed to animate out.")] private bool shouldAllowAnimateOut;

    public void Awake()
    {
      CharacterDataLoader.Initialize("Test/Player/players");
      PlayerData playerData = new PlayerData();
      playerData.Character = "Testy McTesterson";
      playerData.PlayerIndex = 0;
      myPlayer.Initialize(PlayerProfile.Create(playerData, CharacterDataLoader.GetDataFor("Testy McTesterson")), new Box<double>());
    }

    public void Update()
    {
      if (shouldAllowAnimateOut)
      {
        return;
      }

      // The search runs every frame, so snowmen that appear later are stopped as well.
      SnowmanIsAnIslandSnowman[] snowmen = GameObject.FindObjectsOfType<SnowmanIsAnIslandSnowman>();
      for (int i = 0; i < snowmen.Length; i++)
      {
        snowmen[i].StopAllCoroutines();
      }
    }
  }
}
