/*
 * Represents one player on the board. It binds the player's profile, saved data, scene object and
 * UI panel, and routes turn events to the animator, the voice audio and the space the player is
 * on. The constructor places the player on its starting space and counts it as an occupant.
 * OnTurnStart shows the moves counter and enters the current space. EnableInput forwards A, B and
 * directional input to CurrentlyOverSpace. OnTurnEnd hides the counter, drops input, clears the
 * current space and disposes the animator.
 */
using System;
using UnityEngine;
using core;
using core.command;
using player;
using ui;
using audio;

namespace board {

  public class BoardPlayer : IDisposable {

    #region Constructor
    public BoardPlayer(PlayerProfile playerProfile,
                       PlayerData playerData,
                       GameObject playerObject,
                       PlayerUIRegion playerUiRegion,
                       SpaceBase startingSpace) {
      this.PlayerProfile = playerProfile;
      this.PlayerData = playerData;
      this.PlayerObject = playerObject;
      this.PlayerUi = playerUiRegion;

      // MovesLeft starts at zero, and OnTurnStart sets the real count and binds it to the moves
      // display.
      MovesLeft = new Box<int>(0);
      // The panel's int displayer is bound to this box, which is seeded from the saved score.
      Score = new Box<int>(PlayerData.Score);
      PlayerUi.GetComponentInChildren<BoxedValueDisplayer_Int>().SetDisplayedObject(Score);

      this.playerAnimator = playerObject.GetComponentInChildrenOrThrow<BoardPlayerAnimator>();
      this.playerAnimator.GetComponentInChildren<PlayerFaceAnimator>().Initialize();

      // The lossy x-scale of the per-player object is passed to the animator, which divides its
      // playback speed by it.
      float objectScale = playerObject.GetComponentInChildren<AddGameObjectForPlayerIndex>(
          ).transform.lossyScale.x;
      playerAnimator.Initialize(playerProfile.WalkAnimationStepDistance,
                                  playerProfile.RunAnimationStepDistance,
                                  GetPlayerAnimator(),
                                  objectScale);

      GameObject playerVoiceForAudio = PlayerObject.GetComponentInChildren<AudioTag>().gameObject;
      playerVoiceSfx = playerVoiceForAudio.GetComponent<AudioPlayer>();
      // The audio event path is the voice folder plus the character name, and it is assigned
      // before Initialize runs.
      playerVoiceSfx.AudioEventPath = "event:/Voice/" + playerProfile.CharacterName;
      playerVoiceSfx.Initialize();

      // Where the player stands on the space depends on the player index. The space's occupant
      // count is raised to include this player.
      this.PlayerObject.transform.position = startingSpace.GetPositionFor(
                                                    this.PlayerProfile.PlayerIndex);

      startingSpace.NumOccupants += 1;
      CurrentlyOverSpace = startingSpace;
    }
    #endregion // Constructor

    private Box<int> Score { get; set; }
    public Box<int> MovesLeft { get; set; }
    private BoardPlayerAnimator playerAnimator;
    private AudioPlayer playerVoiceSfx;
    /// <summary>
    /// The handler instances are kept so that DisableInput can remove exactly the ones that were
    /// added.
    /// </summary>
    protected ExecuteCommandPausable aCommand, bCommand;
    private ExecuteWithArgsPausable<float> dirCommand;

    public PlayerProfile PlayerProfile { get; private set; }
    public PlayerData PlayerData { get; private set; }
    public GameObject PlayerObject { get; private set; }
    public PlayerUIRegion PlayerUi { get; private set; }
    public Animator GetPlayerAnimator() {
      return PlayerObject.GetComponentInChildrenOrThrow<Animator>();
    }
    public SpaceBase CurrentlyOverSpace { get; set; }
    private bool hasBeenDisposed = false;


    /// <summary>
    /// Dispose only unhooks input, and any call after the first does nothing.
    /// </summary>
    public void Dispose() {
      if (hasBeenDisposed) { return; }
      this.DisableInput();
      hasBeenDisposed = true;
    }


    #region Events
    #region TurnStart Events
    public void OnTurnStart(int movesLeft) {
      this.MovesLeft.Value = movesLeft;
      // Passing true lets the search find the moves display while it is inactive, which it is
      // after OnTurnEnd hides it.
      BoxedValueDisplayer_Int movesLeftUi = PlayerObject.GetComponentInChildren<BoxedValueDisplayer_Int>(true);
      movesLeftUi.gameObject.SetActive(true);
      movesLeftUi.SetDisplayedObject(this.MovesLeft);
      PlayerObject.GetComponentInChildren<UnityEngine.UI.Text>().color = PlayerProfile.GetPrimaryColorLighter();

      // Notifies the current space at turn start, after MovesLeft already holds this turn's count.
      CurrentlyOverSpace.Enter(this);
    }


    public void EnableInput() {
      // Removing any earlier handlers first keeps repeated calls from registering input twice.
      DisableInput();

      // The lambdas read CurrentlyOverSpace when input arrives, so moving to another space
      // redirects input without registering anything again.
      this.aCommand = new ExecuteCommandPausable(
          new ExecuteCommand.DoOnInput(() => {
              this.CurrentlyOverSpace.OnAInput(this);
          })
      );
      this.bCommand = new ExecuteCommandPausable(
          new ExecuteCommand.DoOnInput(() => {
              this.CurrentlyOverSpace.OnBInput(this);
          })
      );
      // The 2 is the number of float arguments the handler receives, and the array is forwarded to
      // the space unchanged.
      this.dirCommand = new ExecuteWithArgsPausable<float>(2,
          new ExecuteWithArgsCommand<float>.ThingToExecute(delegate(float[] input) {
              this.CurrentlyOverSpace.OnDirectionalInput(this, input);
          })
      );

      this.PlayerProfile.OnAButtonHit.Add(aCommand);
      this.PlayerProfile.OnBButtonHit.Add(bCommand);
      this.PlayerProfile.OnVertAndHorizInput.Add(dirCommand);
    }
    public void DisableInput() {
      // The null checks cover calls made before EnableInput has ever run, such as from Dispose.
      if (this.aCommand != null) {
        PlayerProfile.OnAButtonHit.Remove(aCommand);
      }

      if (this.bCommand != null) {
        PlayerProfile.OnBButtonHit.Remove(bCommand);
      }

      if (this.dirCommand != null) {
        PlayerProfile.OnVertAndHorizInput.Remove(dirCommand);
      }
    }
    #endregion // TurnStart Events


    #region TurnExecution Events
    public void SetMoveState(bool isMoving, bool isReversed, Vector3 moveVector, float moveTime) {
      playerAnimator.DoMoveAnimation(isMoving, isReversed, moveVector, moveTime);
    }


    public void StartLocationStopAnimation() {
      playerAnimator.StartLocationStopAnimation();
      // The voice parameter is set before Play so that this clip uses it.
      playerVoiceSfx.SetParameter("Voice Index", 6.0f);
      playerVoiceSfx.Play();
    }
    public void StopLocationStopAnimation() {
      playerAnimator.StopLocationStopAnimation();
    }


    public void ToggleAmbiguityAnimation(bool isActive) {
      playerAnimator.ToggleAmbiguityAnimation(isActive);
    }
    #endregion // TurnExecution Events


    #region TurnEnd Methods
    public void OnTurnEnd() {
      // Without the inactive flag, this search only finds an active displayer, such as the one
      // OnTurnStart switched on.
      BoxedValueDisplayer_Int movesLeftUi = PlayerObject.GetComponentInChildren<BoxedValueDisplayer_Int>();
      movesLeftUi.gameObject.SetActive(false);
      PlayerUi.DisableRankDisplay();
      // Input is removed before the space is cleared, so no input callback runs against a null
      // CurrentlyOverSpace.
      DisableInput();
      CurrentlyOverSpace = null;
      playerAnimator.Dispose();
    }


    public void AddDraftedMonster(board.monster.MonsterInstanceData monsterData,
                                  board.monster.MonsterDisplay monsterDisplay,
                                  Callbacks.Void onAnimationsComplete) {
      // The monster joins the player's data before the UI animation starts. onAnimationsComplete
      // is handed to the UI to call.
      PlayerData.Monsters.Add(monsterData);
      PlayerUi.AnimateInDraftedMonster(monsterDisplay, onAnimationsComplete);
    }
    #endregion // TurnEnd Methods


    /// <summary>
    /// With MonsterMax 3, a roster of 2 returns true and a roster of 3 returns false.
    /// </summary>
    public bool CanDraft(BoardData boardData) {
      return PlayerData.Monsters.Count < boardData.MonsterMax;
    }
    #endregion // Events

  }

}
