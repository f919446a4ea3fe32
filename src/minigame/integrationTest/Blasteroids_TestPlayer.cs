/*
 * Sets up an AI-driven Blasteroids player at scene start. It loads test character data, creates a
 * profile, and initializes every child that needs the profile before initializing the player
 * itself. It then wires an AI state machine into a multi-source input, with the AI supplying only
 * horizontal, vertical and A-button input. The player, the AI and both movement components are
 * started last, after the input source is in place.
 */
using input;
using input.ai;
using minigame.Blasteroids;
using player;
using shared.initialize;
using shared.move;
using UnityEngine;

namespace minigame.integrationTest
{
  public class Blasteroids_TestPlayer : MonoBehaviour
  {
    [SerializeField] private BlasteroidsPlayer myPlayer;
    [SerializeField] private GameObject shotBase;
    
    public void Awake()
    {
      // Initialize an AI player.
      CharacterDataLoader.Initialize("Test/Player/players");
      CharacterDataLoader.CharacterData testData = CharacterDataLoader.GetDataFor("Testy McTesterson");
      PlayerData playerData = new PlayerData()
      {
        Character = "Testy McTesterson",
        PlayerIndex = 0
      };
      PlayerProfile testProfile = PlayerProfile.Create(playerData, testData);

      var initializers = myPlayer.GetComponentsInChildren<IInitializeWithPlayerProfile>();
      for (int i = 0; i < initializers.Length; i++)
      {
        initializers[i].Initialize(testProfile);
      }
      
      myPlayer.Initialize(testProfile, myPlayer.GetComponentInChildren<UnityEngine.Animator>(), 0.0f, shotBase);
      
      // The AI begins in its target-finding state and uses the profile's own input source type.
      StateMachine ai = new StateMachine(new AIStateFindTarget(myPlayer.transform, testProfile.inputSourceType), testProfile, testProfile.inputSourceType);

      InputMultiSource inputMultiSource = new InputMultiSource();
      inputMultiSource.AddIHorizontal(ai);
      inputMultiSource.AddIVertical(ai);
      inputMultiSource.AddIAHit(ai);
      inputMultiSource.AddIAReleased(ai);
      testProfile.SetInputSource(inputMultiSource, testProfile.inputSourceType);
      myPlayer.OnGameStart();
      ai.OnMinigameStart();
      myPlayer.GetComponentInChildren<TurnTowardsInput>().EnableMovement();
      myPlayer.GetComponentInChildren<PropelForward>().EnableMovement();
    }
  }
}
