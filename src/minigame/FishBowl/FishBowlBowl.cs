/*
 * Runs a thrown bowl. Until Throw it is kinematic and does not roll. Throw sets its velocity,
 * turns on rolling and subscribes the player's stick input, which scales two arrow images. FadeOut
 * starts a countdown through the global updater, and the arrows shrink to nothing over its last
 * half second. OnDisable removes whichever subscriptions were made.
 */
using UnityEngine;
using UnityEngine.UI;

using core;
using time;
using player;
using core.command;
using minigame.common;

namespace minigame.FishBowl
{
    public class FishBowlBowl : MonoBehaviour
    {
        private PlayerProfile myPlayer;
        private ICommand<float> receiveInputCommand;
        /// <summary>
        /// OnDisable treats any value below 99 as a sign that FadeOut registered DecrementTimer.
        /// </summary>
        private float aftertouchTimeLeft = 99;
        private bool hasThrown = false;

        [SerializeField] private Rigidbody myRigidbody;
        [SerializeField] private RollByDistanceTraveled rollByDistanceTraveled;
        [SerializeField] private Image leftArrow;
        [SerializeField] private Image rightArrow;

        public void Initialize(PlayerProfile playerControllingAftertouch)
        {
            this.myPlayer = playerControllingAftertouch;

            this.receiveInputCommand = new ExecuteWithArgsPausable<float>(2, ScaleArrows);
        }

        public void Awake()
        {
            myRigidbody.isKinematic = true;
            rollByDistanceTraveled.enabled = false;
        }

        public void OnDisable()
        {
            if (hasThrown)
                this.myPlayer.SendVertAndHorizInput.Remove(receiveInputCommand);
            if (aftertouchTimeLeft < 99f)
                Game.Instance.Updater.UnregisterForUpdate(DecrementTimer);
        }

        public void Throw(Vector3 throwVelocity)
        {
            myRigidbody.isKinematic = false;
            myRigidbody.velocity = throwVelocity;

            rollByDistanceTraveled.enabled = true;

            this.myPlayer.SendVertAndHorizInput.Add(receiveInputCommand);
            hasThrown = true;
        }

        public void FadeOut(float timeLeft)
        {
            aftertouchTimeLeft = timeLeft;
            Game.Instance.Updater.RegisterForUpdate(DecrementTimer);
        }

        public void ForceEnd()
        {
            // Zeroing the timer before disabling makes OnDisable unregister the timer and makes
            // ScaleArrows collapse the arrows.
            this.aftertouchTimeLeft = 0;
            this.enabled = false;
        }

        private void DecrementTimer(float amount)
        {
            aftertouchTimeLeft -= amount;
        }

        public void ScaleArrows(params float[] vertThenHorizInput)
        {
            float timeLeft = Mathf.Max(0, aftertouchTimeLeft);

            // Index 1 is horizontal input. Example: input 0.6 with 2 s left gives scales of -0.8
            // and 1.2; with 0.25 s left, both are halved. The negative scale mirrors the left
            // arrow.
            leftArrow.transform.localScale = -Vector3.one * (1f - vertThenHorizInput[1] / 3f) * Mathf.Min(1, timeLeft * 2);
            rightArrow.transform.localScale = Vector3.one * (1f + vertThenHorizInput[1] / 3f) * Mathf.Min(1, timeLeft * 2);
        }
    }
}
