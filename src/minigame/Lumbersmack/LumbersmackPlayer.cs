/*
 * Links a player's A button to a smack that plays the smack animation and tells the hand to hit
 * whatever log it touches. A lock stops any further smack until the character's animator alerter
 * reports that the animation has ended. Game start turns on input and observation, and game end or
 * destruction turns them off. Scoring happens in the hand, and the log detector reports logs that
 * pass, which the controller counts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using core;
using core.command;
using shared;
using player;

namespace minigame.Lumbersmack
{
public class LumbersmackPlayer : MinigamePlayer, IObserver
{
    [SerializeField]
    private LumbersmackHand handObject;
    [SerializeField, Tooltip("Used for determining how many logs remain.")]
    private GameObject logDetectorObject;

    private AnimatorAlerter smackAnimatorAlerter;
    private PlayerFaceAnimator faceAnimator;

    private ICommand smackCommand;

    private bool isSmacking;

    public void Initialize(PlayerProfile playerProfile, Animator characterAnimator, Box<double> scoreOutput, DetectObjectOfType.OnDetection onLogDetection)
    {
        Initialize(playerProfile);
        this.characterAnimator = characterAnimator;
        this.characterAnimator.SetTrigger("Lumbersmack_Enter");
        faceAnimator = this.characterAnimator.gameObject.GetComponentOrThrow<PlayerFaceAnimator>();

        // The hand writes into the score box that the controller created, and on a positive score
        // it switches the face to its "scored" tag.
        handObject.Initialize(scoreOutput, delegate
        {
            faceAnimator.ChangeTag("scored");
        });
        // Logs reaching this detector go straight to the controller's count.
        DetectObjectOfType.AddTo(logDetectorObject, typeof(LumbersmackLog), false, onLogDetection);

        smackCommand = new ExecuteCommandPausable(new ExecuteCommand.DoOnInput(StartSmack));

        smackAnimatorAlerter = this.characterAnimator.gameObject.GetComponentInChildren<AnimatorAlerter>();

    }

    public void OnDestroy()
    {
        // Calling OnGameEnd removes the smack command from the player profile when this object is
        // destroyed.
        OnGameEnd();
    }

    public override void OnGameStart()
    {
        EnableInput();
        smackAnimatorAlerter.AddObserver(this);
    }

    public override void OnGameEnd()
    {
        DisableInput();
        characterAnimator.SetTrigger("IsIdle");
        smackAnimatorAlerter.RemoveObserver(this);
    }

    protected override void EnableInput()
    {
        playerProfile.OnAButtonHit.Add(smackCommand);
    }

    public override void DisableInput()
    {
        playerProfile.OnAButtonHit.Remove(smackCommand);
    }

    private void StartSmack()
    {
        DoSmack();
    }

    private void DoSmack()
    {
        // The hand hits on the button press itself, not at a point in the animation. Later presses
        // are ignored until the animation-end alert arrives.
        if (isSmacking) return;

        isSmacking = true;
        characterAnimator.SetTrigger("Lumbersmack_IsSmacking");
        faceAnimator.ChangeTag("default");
        handObject.DoSmack();
    }

    public void Alert(IObservable observee, string additionalInfo)
    {
        // Only the "Animation ended" message from this player's own alerter releases the smack
        // lock.
        if (observee.Equals(smackAnimatorAlerter) && additionalInfo == "Animation ended")
        {
            isSmacking = false;
        }
    }
}
}
