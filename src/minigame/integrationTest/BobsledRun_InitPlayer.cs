/*
 * Drives a bobsled player with AI. It creates a default profile, wraps a bobsled AI in a state
 * machine and installs that machine as the profile's input source. It then initializes and starts
 * the player before starting the machine.
 */
using input.ai;
using minigame.BobsledRunGame;
using minigame.integrationTest;
using player;
using player.integrationTest;
using shared.move;
using UnityEngine;

namespace minigame.integrationTest
{
  // Gives the player intelligence, since integration tests are frequently lazy, and it arbitrarily limits
  //   speed to .5, since again, integration tests are frequently lazy.
  public class BobsledRun_InitPlayer : MonoBehaviour
  {
    [SerializeField] private BobsledRunPlayer myPlayer;
    [SerializeField][Tooltip("Only needed for initialization; unused.")] private BobsledRunCheckpoint dummyCheckpoint;
    [SerializeField][Tooltip("If true, speed input is kept at .5.")] private bool shouldRestrictSpeed;
    
    public void Start()
    {
      PlayerProfile testProfile = PlayerProfile.Create(PlayerDataDefault.GetDefault(),
        default(CharacterDataLoader.CharacterData));
      // The AI itself is built with the hard player type, while the machine and the input source
      // use the easy type.
      StateMachine aiMachine = new StateMachine(new BobsledRunAI(
        myPlayer.GetComponent<Rigidbody>(),
        myPlayer.GetComponent<PropelForward>(),
        myPlayer.transform,
        myPlayer,
        dummyCheckpoint.NextAINode,
          PlayerProfile.PlayerType.AI_Hard),
        testProfile,
        PlayerProfile.PlayerType.AI_Easy);
      testProfile.SetInputSource(aiMachine, PlayerProfile.PlayerType.AI_Easy);
      myPlayer.Initialize(testProfile);
      myPlayer.OnGameStart();
      aiMachine.OnMinigameStart();
    }

    public void LateUpdate()
    {
      if (shouldRestrictSpeed)
      {
        PropelForward propel = myPlayer.GetComponent<PropelForward>();
       // Reapplied every frame after Update, so any change to the maximum made during the frame is
       // overridden.
       propel.SetMaxSpeed(.5f);
      }
    }
  }
}
