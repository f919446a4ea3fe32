/*
 * Drives a player character's walk and run animation on the board. DoMoveAnimation turns the model
 * to face each move and enables an AnimatorSetMove helper, which reads a normalized speed and a
 * signed playback speed from this object. Stopping is smoothed in Update, which decays the
 * normalized speed to zero, then resets the rotation and disables the helper. Animator flags cover
 * the location-stop and thinking poses.
 */
using UnityEngine;
using time;
using core;
using shared.move;
using System;

namespace board {
  public class BoardPlayerAnimator : MonoBehaviour, IDisposable {

    private GameObject playerModelObject;
    private Animator characterAnimator;
    private bool isTransitioningToIdle;
    private float moveSpeedNormalized;
    /// <summary>
    /// This is the decay of the normalized speed per second, so easing from 1 to idle takes one
    /// sixth of a second.
    /// </summary>
    private const float moveSpeedDelta_c = 6.0f;
    private bool isMovingBackwards;
    private float moveSpeedMostRecentSetting;

    private float MoveSpeedCurrent {
      get { return this.moveSpeedMostRecentSetting * this.moveSpeedNormalized; }
    }

    private AnimatorSetMove animateWithMoveSpeed;


    public void Initialize(float walkStepDistance, float runStepDistance,
                           Animator characterAnimator, float playerObjectScale) {
      this.characterAnimator = characterAnimator;
      this.playerModelObject = characterAnimator.gameObject;

      animateWithMoveSpeed = new AnimatorSetMove(
          this.characterAnimator,
          walkStepDistance, runStepDistance,
          0.1f,
          () => { return moveSpeedNormalized; },
          () => {
            // Playback speed is move distance per second divided by the object's scale, and
            // negated when reversed. For example, 3 units over 1.5 s at scale 2 gives 1, or -1
            // when reversed.
            return (MoveSpeedCurrent / playerObjectScale) * (isMovingBackwards ? -1 : 1);
          }
      );
    }


    public void OnDestroy() {
      Dispose();
    }
    private bool hasBeenDisposed = false;
    public void Dispose() {
      if (hasBeenDisposed) { return; }
      this.animateWithMoveSpeed.Dispose();
      hasBeenDisposed = true;
    }


    public void DoMoveAnimation(bool isMoving, bool isReversed, Vector3 moveDirection, float moveTime) {
      if (isMoving) {
        isTransitioningToIdle = false;
        moveSpeedNormalized = 1.0f;

        isMovingBackwards = isReversed;
        moveSpeedMostRecentSetting = (moveDirection.magnitude / moveTime);

        // Vector3.Angle is unsigned, so the up component of the cross product picks the turn
        // direction. A move straight along world back gives no rotation.
        float angle = Vector3.Angle(Vector3.back, moveDirection);
        Vector3 cross = Vector3.Cross(Vector3.back, moveDirection);
        bool shouldNegate = Vector3.Dot(cross, Vector3.up) < 0.0f;
        playerModelObject.transform.localRotation = Quaternion.AngleAxis(angle * (shouldNegate ? -1 : 1), Vector3.up);

        animateWithMoveSpeed.Enable();
      }else{
        isTransitioningToIdle = true;
      }
    }
    public void Update() {
      if (isTransitioningToIdle) {
        moveSpeedNormalized -= moveSpeedDelta_c * time.Time.deltaTime;
      
        if (moveSpeedNormalized <= 0) {
          isTransitioningToIdle = false;
          moveSpeedNormalized = 0;
          playerModelObject.transform.localRotation = Quaternion.identity;
          animateWithMoveSpeed.Disable();
        }

        // The square root keeps the blend value higher early in the fade, so a normalized 0.25
        // gives 0.5.
        characterAnimator.SetFloat("Move_Speed", Mathf.Sqrt(moveSpeedNormalized));
      }
    }


    public void StartLocationStopAnimation() {
      characterAnimator.SetBool("IsLocationStop", true);
    }
    public void StopLocationStopAnimation() {
      characterAnimator.SetBool("IsLocationStop", false);
    }


    public void ToggleAmbiguityAnimation(bool isActive) {
      this.characterAnimator.SetBool("IsLocationThinking", isActive);
    }

  }

}
