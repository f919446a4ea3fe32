/*
 * Drives one player's station: two pumps that inflate the player's balloon while held, plus their
 * character models, box colors and sounds. Button commands only set held flags. Update turns those
 * flags into pump depth and balloon growth each frame and reports growth to the controller.
 * LateUpdate detects the burst, reports it and plays the explosion. Input is live only between
 * OnGameStart and DisableInput, and the intro coroutine animates the pumps in the idle time before
 * that without touching the balloon.
 */
using System;
using core;
using player;
using System.Collections;
using System.Collections.Generic;
using core.command;
using minigame.common;
using shared;
using UnityEngine;
using input;
using time;
using audio;

namespace minigame.BalloonBrouhaha
{
    public class BalloonBrouhahaPlayer : MinigamePlayer
    {
        // --- members ---------------------------------------------------------
        
        [SerializeField]
        private Animator balloonAnimator;
        [SerializeField]
        [Tooltip("Pass this in so its first material's color can be animated, assuming that's the box.")]
        private Renderer pumpABoxRenderer;
        [SerializeField]
        [Tooltip("Pass this in so its first material's color can be animated, assuming that's the box.")]
        private Renderer pumpBBoxRenderer;

        [SerializeField]
        [Tooltip("Assumed to be on the container object for the pump. The player model for pump A will be nested under this as well.")]
        private Animator pumpAAnimator;
        [SerializeField]
        [Tooltip("Assumed to be on the container object for the pump. The player model for pump B will be nested under this as well.")]
        private Animator pumpBAnimator;

        private Animator characterAnimatorA;
        private Animator characterAnimatorB;

        /// <summary>
        /// Accumulated inflation; the balloon bursts once this exceeds balloonTimeToInflate_c.
        /// </summary>
        private float balloonTimeCurrent;

        /// <summary>
        /// How far each pump is pressed, from 0 up to its TimeDown_s value; dividing by that time
        /// gives the 0..1 depth used by animation, box color, audio and the AI.
        /// </summary>
        private float pumpADownCurrent;
        private float pumpBDownCurrent;
        
        private float inputADownCurrent;
        private float inputBDownCurrent;

        private const float balloonTimeToInflate_c = 40f;
        /// <summary>
        /// Static, so every station in a match shares the same timings.
        /// </summary>
        private static float pumpATimeDown_s;
        private static float pumpATimeUp_s;
        private static float pumpBTimeDown_s;
        private static float pumpBTimeUp_s;
        
        private bool isGameOver;
        private bool isInputEnabled;
        private bool isAHeld;
        private bool isBHeld;

        private ICommand aHitCommand;
        private ICommand aReleaseCommand;
        private ICommand bHitCommand;
        private ICommand bReleaseCommand;

        private core.Callbacks.VFloat onInflateIncrease;
        private core.Callbacks.VInt onWin;
        
        [SerializeField]
        private PlayerFaceAnimator balloonFaceAnimator;

        private int currentFaceState;
        
        private ExplodeIntoTris exploder;
        
        // - audio

        private static readonly Color pumpIdleColor_c = new Color32(255, 255, 112, 255);
        private static readonly Color pumpFullColor_c = new Color32(175, 131, 000, 255);

        [SerializeField]
        [Tooltip("Audio component for this player's small pump that will play as they depress/release it.")]
        private AudioPlayer pumpSfxPlayerADown;
        [SerializeField]
        [Tooltip("Audio component for this player's small pump that will play as they depress/release it.")]
        private AudioPlayer pumpSfxPlayerAUp;
        [SerializeField]
        [Tooltip("Audio component for this player's large pump that will play as they depress/release it.")]
        private AudioPlayer pumpSfxPlayerBDown;
        [SerializeField]
        [Tooltip("Audio component for this player's large pump that will play as they depress/release it.")]
        private AudioPlayer pumpSfxPlayerBUp;
        [SerializeField]
        [Tooltip("Audio component for this player's balloon when it bursts.")]
        private AudioPlayer balloonBurstSfx;
        
        private List<IDisposable> disposeOnDestroy = new List<IDisposable>();

        // --- interface -------------------------------------------------------
        
        public GameObject BalloonObject
        {
            get
            {
                return balloonAnimator.gameObject;
            }
        }

        /// <summary>
        /// In order to make different arrangements of balloons, do this once per match.
        /// </summary>
	    public static void RandomizePumpTimes()
	    {
            // Worked example: if both Range calls return 1, baseTime is 0.40 and pumpBBase is 2 ×
            // 0.40 × 1.35 = 1.08. Pump A then takes 0.40 s down and 0.40 s up, while pump B takes
            // 0.756 s down and 0.324 s up.
            var baseTime = 0.35f + core.Random.Range(0, 3) * 0.05f;
            var pumpBBase = 2f * baseTime * (1.25f + core.Random.Range(0, 4) * 0.1f);

            pumpATimeDown_s = baseTime; //adjust these randomly in order to make for multiple layouts
            pumpATimeUp_s = baseTime;
            
            // Pump B splits its total 70/30, so its press is always slower than its return, and
            // slower than pump A's press.
            pumpBTimeDown_s = pumpBBase * 0.7f;
            pumpBTimeUp_s = pumpBBase * 0.3f;
	    }

		public float GetPumpACurrentValueNormalized()
		{
			return pumpADownCurrent / pumpATimeDown_s;
		}

		public float GetPumpBCurrentValueNormalized()
		{
			return pumpBDownCurrent / pumpBTimeDown_s;
		}
		
        public void Initialize(PlayerProfile correspondingPlayer,
                               core.Callbacks.VFloat onInflateIncrease,
                               core.Callbacks.VInt onWin,
                               ExplodeIntoTris exploder)
        {
	        Initialize (correspondingPlayer);
	        InitializePlayerModel(pumpAAnimator.gameObject, out characterAnimatorA);
	        InitializePlayerModel(pumpBAnimator.gameObject, out characterAnimatorB);
            
            balloonAnimator.SetFloat("BaseSpeed" , 0f);
            balloonAnimator.SetFloat("WiggleSpeed" , 0f);
            // The layer-2 weight later tracks inflation, so it starts at zero.
            balloonAnimator.SetLayerWeight(2 , 0f );
            //start the wiggle animation in a random playback position.
            balloonAnimator.Play(0, 2, core.Random.Range(0.0f, 1.0f));

            // The commands are built once so that EnableInput and DisableInput add and remove the
            // very same instances.
            aHitCommand = new ExecuteCommand(OnADown);
            aReleaseCommand = new ExecuteCommand(OnAUp);
            bHitCommand = new ExecuteCommand(OnBDown);
            bReleaseCommand = new ExecuteCommand(OnBUp);
            
            foreach (var skinnedMeshRenderer in balloonAnimator.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                skinnedMeshRenderer.RecolorMainTexture(correspondingPlayer.GetPrimaryColor(), correspondingPlayer.GetSecondaryColor(), useDarkenerHack: false, update: true);
            }
            
            // Box color follows pump depth: the idle color at 0 shades to the full color by 0.99,
            // and exactly 1 maps to white, so a fully pressed pump stands out.
            var pumpMaterialsA = new ColorMaterialByValues (
	            pumpABoxRenderer.materials[0]
	            , GetPumpAColorValue
	            , new ColorMaterialByValues.MapEntry (0, pumpIdleColor_c)
	            , new ColorMaterialByValues.MapEntry (0.99f, pumpFullColor_c)
	            , new ColorMaterialByValues.MapEntry (1, Color.white)
            );

            var pumpMaterialsB = new ColorMaterialByValues (
                pumpBBoxRenderer.materials[0]
                , GetPumpBColorValue
                , new ColorMaterialByValues.MapEntry (0, pumpIdleColor_c)
                , new ColorMaterialByValues.MapEntry (0.99f, pumpFullColor_c)
                , new ColorMaterialByValues.MapEntry (1, Color.white)
            );
            
            // Both color drivers are disposed in OnDestroy.
            disposeOnDestroy.Add(pumpMaterialsA);
            disposeOnDestroy.Add(pumpMaterialsB);

            this.onInflateIncrease = onInflateIncrease;
            this.onWin = onWin;
            this.exploder = exploder;

            InitializePumpAudio(pumpSfxPlayerADown, pumpATimeDown_s);
            InitializePumpAudio(pumpSfxPlayerAUp, pumpATimeUp_s);
            InitializePumpAudio(pumpSfxPlayerBDown, pumpBTimeDown_s);
            InitializePumpAudio(pumpSfxPlayerBUp, pumpBTimeUp_s);
        }

        private void InitializePlayerModel(GameObject pumpContainerObject, out Animator outAnimator)
        {
            // Takes the first child that accepts a player profile as the character model, then
            // finds its Animator and face animator.
            var baby = pumpContainerObject.GetComponentInChildren<shared.initialize.IInitializeWithPlayerProfile>();
	        baby.Initialize(playerProfile);
	        outAnimator = (baby as Component).gameObject.GetComponentInChildrenOrThrow<Animator>();
	        outAnimator.SetTrigger("BalloonBrouhaha_Enter");
	        ((Component)outAnimator).gameObject.GetComponentInChildrenOrThrow<PlayerFaceAnimator>().Initialize();
        }
        
        private void InitializePumpAudio(AudioPlayer audioPlayer, float pumpTime)
        {
            audioPlayer.Initialize();
            var pumpClipDuration = audioPlayer.AudioDuration.Value;
            // Speed is clip length over stroke time, so one clip spans exactly one stroke: a 0.8 s
            // clip on a 0.4 s stroke plays at 2.
            audioPlayer.SetParameter("NormalizedSpeed", pumpClipDuration / pumpTime);
            audioPlayer.SetSourcePosition(transform.position);
        }
        
        public void OnDestroy()
        {
            for (var i = 0; i < disposeOnDestroy.Count; ++i)
            {
                disposeOnDestroy[i].Dispose();
            }
        }

        // --- callbacks -------------------------------------------------------

        protected override void EnableInput ()
	    {
            playerProfile.OnAButtonHit.Add(aHitCommand);
            playerProfile.OnAButtonReleased.Add(aReleaseCommand);
            playerProfile.OnBButtonHit.Add(bHitCommand);
            playerProfile.OnBButtonReleased.Add (bReleaseCommand);
            // Update does nothing until this flag is true.
            isInputEnabled = true;
        }
	    
	    public override void DisableInput ()
	    {
		    // Clearing the flag stops Update on its next call; the held flags keep whatever value
		    // they had.
		    isInputEnabled = false;
            playerProfile.OnAButtonHit.Remove (aHitCommand);
            playerProfile.OnAButtonReleased.Remove (aReleaseCommand);
            playerProfile.OnBButtonHit.Remove(bHitCommand);
            playerProfile.OnBButtonReleased.Remove (bReleaseCommand);
        }
	    
		public override void OnGameStart ()
		{
		    EnableInput();
		}

	    public override void OnGameEnd()
	    {
	        // This is a forced finish: a sad face instead of a burst. Setting isGameOver starts
	        // the deflation in LateUpdate.
	        DisableInput ();
            AnimateFinish(true);
            isGameOver = true;
        }
	    
        private void OnADown()
        {
            isAHeld = true;
            pumpSfxPlayerAUp.Stop(false, 0.05f);
            // The down sound resumes at the pump's current depth, so a partly returned pump plays
            // only the rest of the press.
            pumpSfxPlayerADown.SetPlaybackPosition(GetPumpACurrentValueNormalized());
            pumpSfxPlayerADown.Play(0.05f);
        }

        private void OnAUp()
        {
            isAHeld = false;
            pumpSfxPlayerADown.Stop(false, 0.05f);
            // The up sound runs the other way: a pump at depth 0.25 starts its return clip at
            // 0.75.
            pumpSfxPlayerAUp.SetPlaybackPosition(1f - GetPumpACurrentValueNormalized());
            pumpSfxPlayerAUp.Play(0.05f);
        }
        
        private void OnBDown()
        {
            isBHeld = true;
            pumpSfxPlayerBUp.Stop(false, 0.05f);
            pumpSfxPlayerBDown.SetPlaybackPosition(GetPumpBCurrentValueNormalized());
            pumpSfxPlayerBDown.Play(0.05f);
        }

        private void OnBUp()
        {
            isBHeld = false;
            pumpSfxPlayerBDown.Stop(false, 0.05f);
            pumpSfxPlayerBUp.SetPlaybackPosition(1f - GetPumpBCurrentValueNormalized());
            pumpSfxPlayerBUp.Play(0.05f);
        }

        public void Update()
        {
            // Nothing moves while input is off, including the character pump animations, which
            // leaves DoIntroSequence free to drive them.
            if (!isInputEnabled)
            {
                return;
            }

            var dBalloonInflation = 0f;
            if (isAHeld && pumpADownCurrent < pumpATimeDown_s)
            {
                // The step is capped at the remaining travel, so the pump stops exactly at full
                // depth. While the button is held at full depth neither branch runs, so the pump
                // stays down and adds no air.
                var dTime = Math.Min (time.Time.deltaTime, pumpATimeDown_s - pumpADownCurrent);
                inputADownCurrent += dTime;
                pumpADownCurrent += dTime;
                pumpAAnimator.Play(0, 0, GetPumpACurrentValueNormalized());
                // Each step adds time × 2 × depth. Because the average depth over a press is about
                // one half, a full press of length T adds roughly T: about 0.40 for pump A in the
                // example timing, which is 1% of the 40 needed.
                dBalloonInflation += dTime * (2f * GetPumpACurrentValueNormalized());
            }
            else if (!isAHeld)
            {
                var dTime = Math.Min (time.Time.deltaTime, pumpADownCurrent);
                inputADownCurrent = 0f;
                if (pumpADownCurrent > 0f)
                {
                    // Returns faster by the down/up ratio, so a full return takes pumpATimeUp_s;
                    // releasing adds no air.
                    pumpADownCurrent -= (dTime * pumpATimeDown_s / pumpATimeUp_s);
                    pumpAAnimator.Play(0, 0, GetPumpACurrentValueNormalized());
                }
            }
            
            if (isBHeld && pumpBDownCurrent < pumpBTimeDown_s)
            {
                var dTime = Math.Min (time.Time.deltaTime, pumpBTimeDown_s - pumpBDownCurrent);
                inputBDownCurrent += dTime;
                pumpBDownCurrent += dTime;
                pumpBAnimator.Play(0, 0, GetPumpBCurrentValueNormalized());
                dBalloonInflation += dTime * (2f * GetPumpBCurrentValueNormalized());
            }
            else if (!isBHeld)
            {
                var dTime = Math.Min (time.Time.deltaTime, pumpBDownCurrent);
                inputBDownCurrent = 0f;
                if (pumpBDownCurrent > 0f)
                {
                    // With B at 0.756 s down and 0.324 s up, it returns about 2.33 times faster
                    // than it was pressed.
                    pumpBDownCurrent -= (dTime * pumpBTimeDown_s / pumpBTimeUp_s);
                    pumpBAnimator.Play(0, 0, GetPumpBCurrentValueNormalized());
                }
            }
            
            // The character models mirror pump depth on every enabled frame, whether or not the
            // pump moved.
            characterAnimatorA.Play("BalloonBrouhahaPump", 0, GetPumpACurrentValueNormalized());
            characterAnimatorB.Play("BalloonBrouhahaPump", 0, GetPumpBCurrentValueNormalized());

            // Computed before any change so that the wiggle speed and layer weight below still
            // update on frames with no new air.
            var inflation = balloonTimeCurrent / balloonTimeToInflate_c;
            if (dBalloonInflation > 0f)
            {
                // UpdateFaceState compares the old total with the new one, so it must run before
                // balloonTimeCurrent grows.
                UpdateFaceState(dBalloonInflation);
                balloonTimeCurrent += dBalloonInflation;
                inflation = balloonTimeCurrent / balloonTimeToInflate_c;
                // The controller uses this fraction to frame the camera by the largest value seen.
                onInflateIncrease(inflation);
                balloonAnimator.Play(0, 0, inflation);
            }

            if (inflation > 0.8f)
            {
                // Above 80% the wiggle speeds up linearly: 0.5 at 0.8, rising to 2.0 at 1.0.
                balloonAnimator.SetFloat("WiggleSpeed" , 0.5f + (inflation - 0.8f) * 7.5f);
            }
            balloonAnimator.SetLayerWeight(2 , inflation);
        }

        private void UpdateFaceState(float dBalloonInflation)
        {
            // A drop in the remainder modulo 0.2 means this step crossed a fifth of full size:
            // going from 0.19 to 0.21 gives 0.19 > 0.01. Steps that reach full size are skipped,
            // because the balloon bursts instead. Faces _1 to _4 therefore appear at 0.2, 0.4, 0.6
            // and 0.8.
            if ((balloonTimeCurrent / balloonTimeToInflate_c) % 0.2f >
                ((balloonTimeCurrent + dBalloonInflation) / balloonTimeToInflate_c) % 0.2f
                && balloonTimeCurrent + dBalloonInflation < balloonTimeToInflate_c)
            {
                ++currentFaceState;
                balloonFaceAnimator.ChangeFace($"BalloonBrouhaha_Balloon_{currentFaceState}");
            }
        }
        
        public void LateUpdate()
        {
            // Runs after Update's growth in the same frame. Zeroing the total makes the report
            // fire only once, and DisableInput stops further growth.
            if (balloonTimeCurrent > balloonTimeToInflate_c)
            {
                // onWin is the controller's ReportPlayerFinish, which records the finish time and
                // shakes the screen.
                onWin(playerIndex);
                balloonTimeCurrent = 0f;
                DisableInput ();
                AnimateFinish(false);
            }
            
            if (isGameOver)
            {
                // After the game ends the balloon shrinks at five times real time, so a full 40
                // takes 8 seconds to empty.
                balloonTimeCurrent -= time.Time.deltaTime * 5f;
                var inflation = balloonTimeCurrent / balloonTimeToInflate_c;
                balloonAnimator.Play(0, 0, inflation);
                balloonAnimator.SetLayerWeight(2 , inflation);
            }
        }

        private void AnimateFinish(bool isForced)
        {
            characterAnimatorA.SetTrigger("IsIdle");
            characterAnimatorB.SetTrigger("IsIdle");
            pumpAAnimator.SetTrigger("Finish");
            pumpBAnimator.SetTrigger("Finish");

            // A forced finish at game end gives a sad, wiggling balloon. A real burst shatters the
            // balloon meshes with the shared exploder and plays the burst sound.
            if (isForced)
            {
                balloonFaceAnimator.ChangeFace("BalloonBrouhaha_Balloon_Sad");
                balloonAnimator.SetFloat("WiggleSpeed" , 0.8f);
            }
            else
            {
                var confettiVelocity = new Vector3(9f, 3f, 3f);
                exploder.ExplodeObject(3, 1, confettiVelocity, 1f, BalloonObject.GetComponentsInChildren<SkinnedMeshRenderer>());
                balloonBurstSfx.Play(0f);
            }
        }

        public override void OnGameWin(bool shouldVoiceBeDelayed)
        {
            characterAnimatorA.SetTrigger("IsVictorious");
            characterAnimatorB.SetTrigger("IsVictorious");
            base.OnGameWin(shouldVoiceBeDelayed);
        }
        public override void OnGameLose()
        {
            characterAnimatorA.SetTrigger("IsDefeated");
            characterAnimatorB.SetTrigger("IsDefeated");
            base.OnGameLose();
        }
        #region intro

        /// <summary>
        /// The same depth as GetPumpACurrentValueNormalized, returned as a double for
        /// ColorMaterialByValues.
        /// </summary>
        private double GetPumpAColorValue()
        {
            return pumpADownCurrent / pumpATimeDown_s;
        }
	    private double GetPumpBColorValue()
	    {
            return pumpBDownCurrent / pumpBTimeDown_s;
        }

        /// <summary>
        /// Demo run for the intro, driven by frame time with no input. It presses A fully, waits
        /// 0.3 s, presses B fully, waits 0.3 s, releases both at their up rates, waits 0.5 s, then
        /// zeroes both pumps and calls onComplete. It never changes balloonTimeCurrent, so the
        /// balloon and camera stay put. With the example timing it lasts about 2.7 s.
        /// </summary>
        public IEnumerator DoIntroSequence(core.Callbacks.Void onComplete)
        {
            var tA = 0f;
            pumpSfxPlayerADown.Play(0f);
            while (tA < pumpATimeDown_s)
            {
                tA += time.Time.deltaTime;
                characterAnimatorA.Play("BalloonBrouhahaPump", 0, GetPumpACurrentValueNormalized());
                pumpAAnimator.Play(0, 0, GetPumpACurrentValueNormalized());
                yield return null;
                // Depth is written after the yield, so each frame's animation shows the previous
                // frame's depth; the clamp keeps it within the stroke.
                pumpADownCurrent = Mathf.Clamp(tA, 0f, pumpATimeDown_s);
            }
            
            yield return new WaitForSeconds(0.3f);
            
            var tB = 0f;
            pumpSfxPlayerBDown.Play(0f);
            while (tB < pumpBTimeDown_s)
            {
                tB += time.Time.deltaTime;
                characterAnimatorB.Play("BalloonBrouhahaPump", 0, GetPumpBCurrentValueNormalized());
                pumpBAnimator.Play(0, 0, GetPumpBCurrentValueNormalized());
                yield return null;
                pumpBDownCurrent = Mathf.Clamp(tB, 0f, pumpBTimeDown_s);
            }

            yield return new WaitForSeconds(0.3f);
            
            tA = pumpATimeDown_s;
            tB = pumpBTimeDown_s;
            pumpSfxPlayerAUp.Play(0f);
            pumpSfxPlayerBUp.Play(0f);
            // Loops until both pumps have returned; whichever finishes first stays clamped at 0.
            while (tA > 0f || tB > 0f)
            {
                tA -= time.Time.deltaTime * pumpATimeDown_s / pumpATimeUp_s;
                tB -= time.Time.deltaTime * pumpBTimeDown_s / pumpBTimeUp_s;
                characterAnimatorA.Play("BalloonBrouhahaPump", 0, GetPumpACurrentValueNormalized());
                pumpAAnimator.Play(0, 0, GetPumpACurrentValueNormalized());
                characterAnimatorB.Play("BalloonBrouhahaPump", 0, GetPumpBCurrentValueNormalized());
                pumpBAnimator.Play(0, 0, GetPumpBCurrentValueNormalized());
                yield return null;
                pumpADownCurrent = Mathf.Clamp(tA, 0f, pumpATimeDown_s);
                pumpBDownCurrent = Mathf.Clamp(tB, 0f, pumpBTimeDown_s);
            }
            
            yield return new WaitForSeconds(0.5f);
            pumpADownCurrent = 0f;
            pumpBDownCurrent = 0f;
            if (onComplete != null)
            {
                onComplete();
            }
        }
        #endregion
    }
}
