/*
 * Creates a default player profile for tests, optionally fed by a timed input sequence set in the
 * inspector, and lets A and B presses invoke a named method on a chosen component. Awake builds
 * the input source before creating the profile so the profile receives it. OnDestroy removes the
 * two button commands and disposes the profile. Other test components read this profile to install
 * their own input sources.
 */
using core.command;
using input;
using input.integrationTest;
using player;
using player.integrationTest;
using time;
using UnityEngine;

namespace minigame.integrationTest
{
  public class PlayerInputFake : MonoBehaviour
  {
    public delegate void OnDirectionalInput(params float[] input);

    public PlayerProfile playerProfile { get; private set; }

    private PauseHandler pauseHandler;
    private string pauseScreenResourcePath = "Minigame/Shared/PauseScreen";

    private IInputSource inputSource;

    [SerializeField]
    [Tooltip("The input to send. Note that this is consumed over time regardless of whether there's something to receive the input. Can be empty.")]
    private System.Collections.Generic.List<InputSourceTimed.InputState> inputQueue;
    [SerializeField]
    [Tooltip("Generally shouldn't be necessary, but if it's needed, specify here.")]
    private int playerIndex;

    [SerializeField] private MonoBehaviour doOnAButtonOwner;
    [SerializeField] private string doOnAButtonMethod;
    [SerializeField] private MonoBehaviour doOnBButtonOwner;
    [SerializeField] private string doOnBButtonMethod;
    
    ICommand onAButtonCommand;
    ICommand onBButtonCommand;

    [SerializeField] private RectTransform pauseCanvas;

    public void Awake()
    {
      // With an empty or missing queue no source is built, and a null source is registered with
      // the profile.
      if (inputQueue != null && inputQueue.Count > 0)
      {
        inputSource = new InputSourceTimed(inputQueue.ToArray());
      }

      var playerData = PlayerDataDefault.GetDefault();
      playerData.PlayerIndex = playerIndex;
      playerProfile = PlayerProfile.Create(playerData, default(CharacterDataLoader.CharacterData));

      playerProfile.SetInputSource(inputSource, PlayerProfile.PlayerType.Human);

      if (doOnAButtonOwner != null)
      {
        // Uses Unity's Invoke by name with zero delay, so the target method must take no
        // parameters.
        onAButtonCommand = new ExecuteCommand(new ExecuteCommand.DoOnInput(
          () => { doOnAButtonOwner.Invoke(doOnAButtonMethod, 0f); }));
        playerProfile.OnAButtonHit.Add(onAButtonCommand);
      }

      if (doOnBButtonOwner != null)
      {
        onBButtonCommand = new ExecuteCommand(new ExecuteCommand.DoOnInput(
          () => { doOnBButtonOwner.Invoke(doOnBButtonMethod, 0f); }));
        playerProfile.OnBButtonHit.Add(onBButtonCommand);
      }
    }

    public void OnDestroy()
    {
      // Only the commands that Awake actually added are removed.
      if (onAButtonCommand != null)
      {
        playerProfile.OnAButtonHit.Remove(onAButtonCommand);
      }

      if (onBButtonCommand != null)
      {
        playerProfile.OnBButtonHit.Remove(onBButtonCommand);
      }
      playerProfile.Dispose();
    }
  }
}
