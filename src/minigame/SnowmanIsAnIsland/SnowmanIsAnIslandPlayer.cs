/*
 * Drives one player in the snowball minigame. The A button either starts a timed snowball build or
 * releases the snowball being held, and Update counts the build down, spawns the snowball, then
 * drives the upper-body rolling animation from the distance it has rolled. Initialize must run
 * before input is enabled, because it creates the pausable command, prepares the movement
 * components and builds the animator speed tracker that game end and teardown later disable. State
 * for other code is kept in a string-keyed flag dictionary: "IsGathering", "HasSnowball" and
 * "SnowballMassNormalized".
 */
using core.command;
using minigame.common;
using player;
using shared;
using shared.initialize;
using shared.move;
using System.Collections.Generic;
using time;
using UnityEngine;

namespace minigame.SnowmanIsAnIsland
{
    public class SnowmanIsAnIslandPlayer : MinigamePlayer
    {
        [SerializeField]
        private List<MovementComponentBase> movementComponents;

        /// <summary>
        /// Set in Initialize to rigidbody speed divided by the first Movement2D's Value, and handed
        /// to each spawned snowball to cap its rolling volume.
        /// </summary>
        private core.Callbacks.Float getMoveSpeedNormalized;

        private AnimatorSetMove animatorMoveSpeedTracker;
        [SerializeField]
        private Rigidbody myRigidbody;

        private SnowmanIsAnIslandSnowball currentSnowball;
        private ExecuteCommandPausable snowballCommand;

        private core.Box<double> score;
        private AccumulateDistanceTraveled currentSnowballDistanceTraveled;
        /// <summary>
        /// World distance rolled per loop of the SnowballRoll clip; for example, 5 units rolled
        /// gives a normalized time of 5 / 2.5 + 0.1 = 2.1.
        /// </summary>
        private const float currentSnowballDistanceTraveledLoopLength_c = 2.5f;

        [SerializeField, Tooltip("These will be enabled only while the player is creating a snowball.")]
        private ParticleSystem[] gatherParticles;

        public const float snowballBuildTime_c = 0.8f;
        /// <summary>
        /// Negative means no build is running; Update only counts down while this is zero or more.
        /// </summary>
        private float snowballBuildTimeLeft = -1f;

        [SerializeField]
        private audio.AudioPlayer onSnowballGatherSFXPlayer;

        [SerializeField]
        private audio.AudioPlayer onScoreSFXPlayer;


        /// <summary>
        /// Half of the world x scale, used as the body radius when pushing the player back from
        /// walls during a build; a scale of 1 gives 0.5.
        /// </summary>
        private float extent;

        private Dictionary<string, object> publicFlags = new Dictionary<string, object>();

        public SnowmanIsAnIslandPlayer()
        {
            // nop
        }

        private void SetFlag(string flag, object value)
        {
            if (!publicFlags.ContainsKey(flag))
            {
                publicFlags.Add(flag, value);
            }
            else
            {
                publicFlags[flag] = value;
            }            
        }

        /// <summary>
        /// Unknown flags return null rather than throwing.
        /// </summary>
        public object GetFlag(string flag)
        {
            return publicFlags.ContainsKey(flag) ? publicFlags[flag] : null;
        }

        public void Initialize(player.PlayerProfile correspondingPlayer, core.Box<double> score)
        {
            Initialize(correspondingPlayer);
            snowballCommand = new ExecuteCommandPausable(HandleButtonInput);
            for (int i = 0; i < movementComponents.Count; ++i)
            {
                movementComponents[i].Initialize(correspondingPlayer);
            }
            this.score = score;
            extent = transform.lossyScale.x / 2;

            // Only the first IInitializeWithPlayerProfile found in the children is initialized,
            // and the Animator is searched for under that component's GameObject.
            IInitializeWithPlayerProfile initializableObjects = GetComponentInChildren<IInitializeWithPlayerProfile>();
            initializableObjects.Initialize(correspondingPlayer);
            characterAnimator = (initializableObjects as Component).gameObject.GetComponentInChildrenOrThrow<Animator>();
            characterAnimator.gameObject.GetComponentOrThrow<PlayerFaceAnimator>().Initialize();

            for (int i = 0; i < movementComponents.Count; ++i)
            {
                if (movementComponents[i] is Movement2D)
                {
                    // The lambda reads movementComponents[i] through the captured loop variable;
                    // the break below leaves i on the matching index, so the lambda keeps pointing
                    // at that component.
                    getMoveSpeedNormalized = () =>
                    {
                        float movementValue = (movementComponents[i] as Movement2D).Value;
                        return myRigidbody.velocity.magnitude / movementValue;
                    };


                    animatorMoveSpeedTracker = new AnimatorSetMove(characterAnimator, correspondingPlayer.WalkAnimationStepDistance, correspondingPlayer.RunAnimationStepDistance, 0f,
                        () =>
                        {
                            // Halves the normalized speed, so running at the full Movement2D Value
                            // gives 0.5; while a snowball is held, the value is kept between
                            // 0.0002 and 1.
                            float animationMoveSpeed = getMoveSpeedNormalized() * 0.5f;
                            if (currentSnowball != null)
                            {
                                animationMoveSpeed = Mathf.Clamp(animationMoveSpeed, 0.0002f, 1f);
                            }

                            return animationMoveSpeed;
                        },
                        () =>
                        {
                            // Second callback: raw speed divided by world scale, so a larger body
                            // reports a smaller value for the same velocity.
                            return myRigidbody.velocity.magnitude / this.transform.lossyScale.x;
                        }
                        );
                    break;
                }
            }



            animatorMoveSpeedTracker.Enable();

        }

        /// <summary>
        /// Unhooks snowballCommand from the profile's A-button list, stops movement and turns off
        /// the speed tracker.
        /// </summary>
        public void OnDestroy()
        {
            DisableInput();
            animatorMoveSpeedTracker.Disable();
        }


        public override void OnGameStart()
        {
            EnableInput();
        }

        public override void OnGameEnd()
        {
            // Setting enabled to false stops Update, so a build that is still counting down never
            // spawns its snowball.
            DisableInput();
            enabled = false;

            // Unparents any held snowball without calling its Detach.
            OnSnowballReleased();
            characterAnimator.SetBool("IsGameOver", true);
            VisuallyStopGatheringSnowball();
            characterAnimator.SetFloat("Move_Speed", 0f);
        }

        protected override void EnableInput()
        {
            playerProfile.OnAButtonHit.Add(snowballCommand);

            for (int i = 0; i < movementComponents.Count; ++i)
            {
                movementComponents[i].EnableMovement();
            }
        }

        public override void DisableInput()
        {
            playerProfile.OnAButtonHit.Remove(snowballCommand);
            for (int i = 0; i < movementComponents.Count; ++i)
            {
                movementComponents[i].DisableMovement();
            }
        }

        /// <summary>
        /// Toggled by the A button. While gathering, input is disabled, so presses only arrive when
        /// there is no build running or a snowball is held.
        /// </summary>
        private void HandleButtonInput()
        {
            if (currentSnowball != null)
            {
                // Detach already calls OnSnowballReleased through the callback given in
                // Initialize; the call below then finds currentSnowball null and does nothing.
                currentSnowball.Detach(isOnGround: true);
                OnSnowballReleased();
            }
            else
            {
                snowballBuildTimeLeft = snowballBuildTime_c;
                for (int i = 0; i < gatherParticles.Length; ++i)
                {
                    gatherParticles[i].Play();
                }

                // "Invisible Wall" prevention
                const float buildTravelDistance = 1.2f;

                float lookAheadExtent = buildTravelDistance + extent;

                // Casts forward over the build distance plus body radius, and pushes the player
                // back by the overlap, capped by the free space behind. For example, with extent
                // 0.5 the ray length is 1.7; a wall hit at 1.0 asks for 0.7, and a wall behind at
                // 1.0 caps it to 0.5.
                if (Physics.Raycast(transform.position, transform.forward, out var hitInfo, lookAheadExtent))
                {
                    float actualDistance = lookAheadExtent - hitInfo.distance;
                    if (Physics.Raycast(transform.position, -transform.forward, out var hiyaInfo, lookAheadExtent))
                    {
                        // Max with 0 keeps the push from pulling the player forward when the space
                        // behind is already tighter than the body radius.
                        actualDistance = Mathf.Max(0f, Mathf.Min(actualDistance, hiyaInfo.distance - extent));
                    }

                    Vector3 push = transform.forward * actualDistance;                    
                    myRigidbody.MovePosition(myRigidbody.position - push);
                }

                // Zeroing velocity and disabling input hold the player still for the whole 0.8 s
                // build.
                myRigidbody.velocity = Vector3.zero;
                DisableInput();

                characterAnimator.SetBool("SnowmanIsGathering", true);

                SetFlag("IsGathering", true);

                onSnowballGatherSFXPlayer.SetPlaybackPosition(0f);
                onSnowballGatherSFXPlayer.Play();
            }
        }

        public void Update()
        {
            if (snowballBuildTimeLeft >= 0)
            {
                snowballBuildTimeLeft -= time.Time.deltaTime;
                // The timer is now negative, so this branch runs once per build. It spawns the
                // snowball under this transform, wires it to this player's rigidbody, speed
                // callback, scoring and release, and then gives control back.
                if (snowballBuildTimeLeft < 0f)
                {
                    currentSnowball = ResourceLoader.Instantiate("Minigame/SnowmanIsAnIsland/Snowball", true, transform, false, null).GetComponentInChildrenOrThrow<SnowmanIsAnIslandSnowball>();
                    currentSnowball.Initialize(playerProfile, myRigidbody, getMoveSpeedNormalized, ScoreSnowman, OnSnowballReleased);
                    currentSnowball.GetComponent<SnowmanIsAnIslandSnowman>().Initialize(currentSnowball);
                    EnableInput();

                    VisuallyStopGatheringSnowball();
                    characterAnimator.SetBool("SnowmanIsRolling", true);
                    currentSnowballDistanceTraveled = currentSnowball.gameObject.GetComponentInChildrenOrThrow<AccumulateDistanceTraveled>();

                    SetFlag("IsGathering", false);
                    SetFlag("HasSnowball", true);

                    onSnowballGatherSFXPlayer.Stop(false, 0.1f);
                }
            }


            if (currentSnowball != null)
            {
                characterAnimator.SetFloat("SnowballNormalizedSize", currentSnowball.CurrentMassNormalized);
                int upperBodyLayerIndex = characterAnimator.GetLayerIndex("UpperBody Layer");
                // Drives the clip by distance rolled rather than by time, so the arms stop when
                // the snowball stops.
                characterAnimator.Play("SnowballRoll", upperBodyLayerIndex, currentSnowballDistanceTraveled.AccumulatedDistance / currentSnowballDistanceTraveledLoopLength_c + 0.1f);

                SetFlag("SnowballMassNormalized", currentSnowball.CurrentMassNormalized);
            }
        }

        private void VisuallyStopGatheringSnowball()
        {
            for (int i = 0; i < gatherParticles.Length; ++i)
            {
                gatherParticles[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }

            characterAnimator.SetBool("SnowmanIsGathering", false);
            onSnowballGatherSFXPlayer.Stop(false, 0.1f);
        }

        /// <summary>
        /// The int parameter shadows the field, so this.score is the shared Box that the caller
        /// passed to Initialize.
        /// </summary>
        private void ScoreSnowman(int score)
        {
            this.score.Value += score;

            var text = new ui.TextPopOutThenFade.Factory.ColorText(playerProfile.GetPrimaryColorLighter());
            ui.TextPopOutThenFade.Factory.Create(transform, Vector3.up * 2f, Vector3.up * 4f, 1.2f, score.ToString(), text, new ui.TextPopOutThenFade.Factory.ForceFaceCamera(), new ui.TextPopOutThenFade.Factory.ApplyDrag(5f));

            onScoreSFXPlayer.Play();
        }

        private void OnSnowballReleased()
        {
            if (currentSnowball != null)
            {
                // Moves the snowball to this player's parent so it stays in the scene once
                // released. Mass is reset to 1 because the snowball raised controller.mass while
                // it was attached.
                currentSnowball.transform.SetParent(transform.parent);
                currentSnowball = null;
                myRigidbody.mass = 1f;
                characterAnimator.SetBool("SnowmanIsRolling", false);
                SetFlag("HasSnowball", false);
            }
        }

        public override void OnGameWin(bool shouldVoiceBeDelayed)
        {
            animatorMoveSpeedTracker.Disable();
            base.OnGameWin(shouldVoiceBeDelayed);
        }

        public override void OnGameLose()
        {
            animatorMoveSpeedTracker.Disable();
            base.OnGameLose();
        }
    }
}
