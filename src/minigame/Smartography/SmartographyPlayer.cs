/*
 * Drives one on-screen player cursor in Smartography. The cursor moves through its movement
 * components, and region hits arrive through ReceiveInteraction. On the next Update the buffered
 * hit becomes a correct or incorrect choice, which calls the incrementScore or decrementScore
 * delegate handed to Initialize. Initialize has to run first, because it builds the B-button
 * commands and finds the cursor animator. A correct choice shows the right-region display for 2.4
 * seconds. A wrong one disables input and shows the wrong-region display for 1.2 seconds, and the
 * countdown in OnUpdate restores both. Holding B triples move speed while input is enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using core;
using static core.Callbacks;
using shared;
using shared.move;
using shared.initialize;

using player;
using audio;

namespace minigame.Smartography {

/// This script is attached to the prefab player shown in-game.
public class SmartographyPlayer : MinigamePlayer {
    #region Interfaces with Smartography
    [SerializeField]
    List<shared.move.MovementComponentBase> movementComponents;
    

    [SerializeField]
    Collider colliderForScoreRegion;

    [SerializeField, Tooltip("This is enabled briefly once the player has selected the correct region.")]
    GameObject rightRegionDisplay;
    public GameObject RightRegionDisplay { get { return rightRegionDisplay; } }
    [SerializeField, Tooltip("This is enabled only while the player is timed out for making a wrong selection.")]
    GameObject wrongRegionDisplay;

    /// The player calls these Commands when the player has selected the correct or incorrect
    /// region on the map. The player doesn't know (and shouldn't know) what use these actions
    /// are put to.
    protected VInts incrementScore;

    /// The player calls these Commands when the player has selected the correct or incorrect
    /// region on the map. The player doesn't know (and shouldn't know) what use these actions
    /// are put to.
    protected VInts decrementScore;
    #endregion
        

    /// <summary>
    /// Seconds of lockout after a wrong choice; a correct choice keeps its display on for twice
    /// this.
    /// </summary>
    const float timeout_c = 1.2f;

    bool isGameOver = false;

    /// Negative means no timeout currently. Otherwise count down to 0.
    protected float currentTimeout = -1f;
    /// Whether input was disabled because of a period of time after an incorrect choice.
    /// If so, we'll re-enable input after that time passes.
    bool wasDisableCausedByTimeout = false;

    /// The last interacted region. In the next Update (this frame, doesn't need accuracy)
    ///  call either OnCorrectRegionChosen or OnIncorrectRegionChosen.
    protected int lastInteractedRegion = -1;

    protected player.PlayerHandAnimator cursorAnimator;

    
    #region PlayerProfile Commands
    Vector3 initialPosition;
    core.command.ICommand speedUpCommand;
    core.command.ICommand slowDownCommand;
    float moveSpeedInitial;
    #endregion

    [SerializeField]
    AudioPlayer sfxGood;
    [SerializeField]
    AudioPlayer sfxBad;
    
    public player.PlayerProfile PlayerProfile { get { return playerProfile; } }

    virtual protected void OnCorrectRegionChosen() {
        cursorAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
        // Sets a 2.4-second countdown, but input stays on, so wasDisableCausedByTimeout is not set
        // and the countdown only hides the display.
        currentTimeout = (timeout_c * 2);
        incrementScore(playerIndex, lastInteractedRegion);
        rightRegionDisplay.SetActive(true);
        sfxGood.Play();
        sfxCharacterVoice.SetParameter("Voice Index", 4);
        sfxCharacterVoice.Play();
    }
    virtual protected void OnIncorrectRegionChosen() {
        cursorAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
        currentTimeout = timeout_c;
        DisableInput();
        decrementScore(playerIndex, lastInteractedRegion);
        // Set after DisableInput because DisableInput clears this flag; set before it, the
        // countdown would never turn input back on.
        wasDisableCausedByTimeout = true;
        wrongRegionDisplay.SetActive(true);
        sfxBad.Play();
    }
    #region Initialization
    
    // Do all the initialization necessary.
    public void Initialize(player.PlayerProfile correspondingPlayer, VInts incrementScore, VInts decrementScore) {
        Initialize(correspondingPlayer);
        this.incrementScore = incrementScore;
        this.decrementScore = decrementScore;
        // moveSpeedInitial keeps the value of the last Movement2D in the list, and both speed
        // commands work from it.
        for (int i = 0; i < movementComponents.Count; i++) {
            movementComponents[i].Initialize(correspondingPlayer);
            if (movementComponents[i] is Movement2D) {
                moveSpeedInitial = (movementComponents[i] as Movement2D).Value;
            }
        }
        // Child scripts that take a profile are initialized as well, after the movement
        // components.
        IInitializeWithPlayerProfile[] scripts = GetComponentsInChildren<IInitializeWithPlayerProfile>();
        for (int i = 0; i < scripts.Length; i++) {
            scripts[i].Initialize(correspondingPlayer);
        }
        // Throws if the prefab has no PlayerHandAnimator among its children.
        cursorAnimator = gameObject.GetComponentInChildrenOrThrow<PlayerHandAnimator>();
        cursorAnimator.Initialize(correspondingPlayer);

        // The position the player returns to at every round end.
        initialPosition = transform.position;
        sfxCharacterVoice.SetParameter("Voice Index", 5);

        speedUpCommand = new core.command.ExecuteCommandPausable(() => SpeedUpMoveSpeed());
        slowDownCommand = new core.command.ExecuteCommand(() => SlowDownMoveSpeed());
    }
    #endregion
    #region Input Disable/Enable

    protected override void EnableInput() {
        // Once OnGameEnd has run, neither a round start nor a finished timeout can turn input back
        // on.
        if (isGameOver) { return; }
        for (int i = 0; i < movementComponents.Count; i++) {
            movementComponents[i].EnableMovement();
        }
        cursorAnimator.SetState(PlayerHandAnimator.AnimationState.CanPoint);
        // The speed-up is bound only while input is on. The slow-down on release stays bound for
        // the whole game, so a B held across a disable is still undone.
        playerProfile.OnBButtonHit.Add(speedUpCommand);
    }
    override public void DisableInput() {
        // Clearing the flag means an explicit disable, such as a round end during a lockout, is
        // not undone when the countdown runs out.
        wasDisableCausedByTimeout = false;
        for (int i = 0; i < movementComponents.Count; i++) {
            movementComponents[i].DisableMovement();
        }
        cursorAnimator.SetState(PlayerHandAnimator.AnimationState.Idle);
        playerProfile.OnBButtonHit.Remove(speedUpCommand);
    }

    /// <summary>
    /// An initial speed of 2 becomes 6 while B is held, and releasing B brings it back to 2.
    /// </summary>
    void SpeedUpMoveSpeed() {
        for (int i = 0; i < movementComponents.Count; i++) {
            if (movementComponents[i] is Movement2D) {
                (movementComponents[i] as Movement2D).Value = moveSpeedInitial * 3;
            }
        }
    }
    void SlowDownMoveSpeed() {
        for (int i = 0; i < movementComponents.Count; i++) {
            if (movementComponents[i] is Movement2D) {
                (movementComponents[i] as Movement2D).Value = moveSpeedInitial;
            }
        }
    }

    public override void OnGameStart() {
        playerProfile.OnBButtonReleased.Add(slowDownCommand);
    }
    public override void OnGameEnd() {
        isGameOver = true;
        DisableInput();
        playerProfile.OnBButtonReleased.Remove(slowDownCommand);
    }

    public void OnRoundStart() {
        EnableInput();
    }
    /// <summary>
    /// Waits 2.7 seconds after scoring or 0.7 seconds otherwise, then glides back to
    /// initialPosition over 0.6 seconds with smoothstep easing.
    /// </summary>
    public virtual void OnRoundEnd(bool didScore) {
        DisableInput();
        this.StartCoroutineSequence(
            Coroutines.DoIn(didScore ? 2.7f : 0.7f),
            Coroutines.LerpPosition(transform, initialPosition, true, 0.6f, false, CoroutineLerps.SmoothStep)
        );
    }


    public void Update() {
        // Forwards to the virtual OnUpdate so that subclasses can extend the per-frame work.
        this.OnUpdate();
    }
    public virtual void OnUpdate() {
        // Counts down with deltaTime. On the frame it crosses zero, input comes back only if the
        // lockout caused the disable, and both region displays are hidden.
        if (currentTimeout > 0) {
            currentTimeout -= time.Time.deltaTime;
            if (currentTimeout <= 0) {
                if (wasDisableCausedByTimeout) {
                    EnableInput();
                }
                rightRegionDisplay.SetActive(false);
                wrongRegionDisplay.SetActive(false);
            }
        }

        // Interactions are applied here instead of in ReceiveInteraction, at most once per frame,
        // and the buffer is then cleared.
        if (wasInteractionGood != null) {
            if (wasInteractionGood.Value) {
                OnCorrectRegionChosen();
            } else {
                OnIncorrectRegionChosen();
            }
            wasInteractionGood = null;
        }
    }
    #endregion
    #region IFindableButton Implementation

    /// <summary>
    /// Null while no interaction is waiting for the next Update.
    /// </summary>
    Nullable<bool> wasInteractionGood = null;
    virtual public void ReceiveInteraction(bool isCorrectRegion, int regionId) {
        // Several hits before the next Update are merged: any correct hit makes the result
        // correct, and lastInteractedRegion keeps the last id received.
        wasInteractionGood = wasInteractionGood == null ?
            (Nullable<bool>)isCorrectRegion :
            (Nullable<bool>)(wasInteractionGood.Value || isCorrectRegion);
        lastInteractedRegion = regionId;
    }

    #endregion
}
}
