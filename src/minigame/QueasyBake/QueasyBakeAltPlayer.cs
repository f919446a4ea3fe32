/*
 * Drives one player's oven on a grid of unit spaces. Stick input is snapped to one of four
 * directions, checked with the controller, and starts a hop whose position Update interpolates
 * each frame. Animation events from the alerter then move the hop and attack through their stages:
 * going airborne, landing (which extinguishes the target space), finishing the jump (which commits
 * the new space and reports it through LandOn), and firing or ending an attack. A hit taken while
 * airborne reverses the hop, so the player falls back to where it started. The A button fires one
 * shot per press, and only when no hop or shot is underway.
 */
using core.command;
using static core.Util;
using shared;
using UnityEngine;
using core;
using audio;

namespace minigame.QueasyBake
{
    public class QueasyBakeAltPlayer : MinigamePlayer, IHaveCollisionProxy, IObserver
    {
        [SerializeField, Tooltip("The part of this player that should actually rotate to face movement direction. Assumes default is facing up.")]
        GameObject rotateMe = default;
        [SerializeField, Tooltip("For the oven.")]
        Animator ovenAnimator = default;
        [SerializeField, Tooltip("For the oven.")]
        AnimatorAlerter animatorAlerter = default;
        [SerializeField, Tooltip("Played during the attack animation, just for the sounds of the door opening and closing.")]
        AudioPlayer sfxAttack = default;
        [SerializeField]
        AudioPlayer sfxJumpStart = default, sfxJumpEnd = default;

        /// <summary>
        /// Flags shared by the input handlers, Update and the animation-event handler; currSpace
        /// and targetSpace are grid coordinates whose x and y map to world x and z.
        /// </summary>
        public class State
        {
            public FaceDir faceDir;
            /// <summary>
            /// Set only when a hop changes direction; Update applies it and clears it once the
            /// animation reports the oven is in the air.
            /// </summary>
            public FaceDir? targetFaceDir;
            public Vector2 currSpace, targetSpace;
            public bool 
                isJumping, 
                isJumpReversed, 
                isShooting, 
                isJumpInterrupted, 
                isAnimInAir = false,
                isADown,
                hasConsumedA;
        }
        public State myState = new State();
        /// <summary>
        /// Hop progress from 0 (currSpace) to 1 (targetSpace); it runs backward when the hop is
        /// reversed and is reset to 0 at "Jump end".
        /// </summary>
        float jumpT = 0.0f;
        /// <summary>
        /// Seconds of time.Time.deltaTime that jumpT takes to cross its full 0–1 range.
        /// </summary>
        const float jumpTime_c = 0.74999994f;
        ICommand<float> dirInputCommand = default;
        ICommand aDownCommand = default, aUpCommand = default;

        QueasyBakeAltController myController;

        public void Initialize(player.PlayerProfile playerProfile, Animator characterAnimator, Vector3 startPos, FaceDir startingFaceDir, QueasyBakeAltController myController)
        {
            base.Initialize(playerProfile);
            myState.faceDir = startingFaceDir;
            transform.position = startPos;
            // World x and z are rounded to get the starting grid space, so any fractional offset
            // in startPos is lost from the grid coordinate.
            myState.currSpace = new Vector2(Mathf.RoundToInt(startPos.x), Mathf.RoundToInt(startPos.z));
            this.myController = myController;
            dirInputCommand = new ExecuteWithArgsPausable<float>(2, new ExecuteWithArgsCommand<float>.ThingToExecute(SendDirInput));
            aDownCommand = new ExecuteCommandPausable(new ExecuteCommand.DoOnInput(OnADown));
            aUpCommand = new ExecuteCommandPausable(new ExecuteCommand.DoOnInput(OnAUp));
            animatorAlerter.AddObserver(this);
            this.characterAnimator = characterAnimator;
            this.characterAnimator.SetTrigger("HeadOnly");
            // Passing the same space as both new and old registers the starting position with the
            // controller before any move.
            this.myController.LandOn(this.playerProfile, myState.currSpace, myState.currSpace);
        }

        protected override void EnableInput()
        {
            playerProfile.SendVertAndHorizInput.Add(dirInputCommand);
            playerProfile.OnAButtonHit.Add(aDownCommand);
            playerProfile.OnAButtonReleased.Add(aUpCommand);
        }
        public override void DisableInput()
        {
            playerProfile.SendVertAndHorizInput.Remove(dirInputCommand);
            playerProfile.OnAButtonHit.Remove(aDownCommand);
            playerProfile.OnAButtonReleased.Remove(aUpCommand);
        }

        public override void OnGameStart()
        {
            EnableInput();
        }

        public override void OnGameEnd()
        {
            DisableInput();
        }

        void SendDirInput(params float[] inputs)
        {
            // inputs[0] is treated as the vertical axis and inputs[1] as the horizontal one.
            Vector2 input = new Vector2(inputs[1], inputs[0]);

            // Moves are refused while a hop, a shot or an interruption is underway, and weak tilts
            // (squared magnitude below 0.75, about 0.87 in length) are ignored.
            if (myState.isJumping || myState.isShooting || myState.isJumpInterrupted || input.SqrMagnitude() < 0.75f)
                return;

            FaceDir dir = FaceDir.end;
            // Only inputs within 30 degrees of an axis count; a diagonal such as (0.7, 0.7) is 45
            // degrees from every axis and gives no move.
            if (Vector2.Angle(input, Vector2.left) < 30f) dir = FaceDir.Left;
            else if (Vector2.Angle(input, Vector2.right) < 30f) dir = FaceDir.Right;
            else if (Vector2.Angle(input, Vector2.up) < 30f) dir = FaceDir.Up;
            else if (Vector2.Angle(input, Vector2.down) < 30f) dir = FaceDir.Down;
            else return;

            // The controller decides whether the neighbouring space in dir may be entered; a
            // refused move leaves all state untouched.
            if (!myController.ValidateMove(dir, myState.currSpace))
                return;

            myState.isJumping = true;
            myState.targetSpace = myState.currSpace + (dir == FaceDir.Left ? Vector2.left : dir == FaceDir.Right ? Vector2.right : dir == FaceDir.Up ? Vector2.up : Vector2.down);
            if (dir != myState.faceDir)
                myState.targetFaceDir = dir;

            ovenAnimator.SetTrigger("Jump");
            sfxJumpStart.Play(0f);
        }

        private void OnADown()
        {
            myState.isADown = true;
        }

        private void OnAUp()
        {
            myState.isADown = false;
            myState.hasConsumedA = false;
        }

        public void HandleCollisionEnter(GameObject other, string args)
        {
            // Fireball contacts are ignored here, so only other collisions can interrupt a hop.
            if (other.TryGetComponent(out QueasyBakeAltFireball fireball)) return;

            // Only a hop whose animation is airborne can be knocked back; setting isJumpReversed
            // makes Update run jumpT back toward 0.
            if (myState.isJumping && myState.isAnimInAir)
            {
                myState.isJumpReversed = true;
                myState.isJumpInterrupted = true;
                ovenAnimator.SetTrigger("Interrupt");
                sfxCharacterVoice.SetParameter("Voice Index", 8f);
                sfxCharacterVoice.Play(0f);
            }
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
        }

        public new void Update()
        {
            // hasConsumedA stays true until A is released, so holding A fires once; a press held
            // through a hop fires as soon as the hop and any interruption end.
            if (myState.isADown && !myState.hasConsumedA && !myState.isJumping && !myState.isShooting && !myState.isJumpInterrupted)
            {
                myState.isShooting = true;
                ovenAnimator.SetTrigger("Attack");
                sfxAttack.PlayIfNotAlready(0f);
                myState.hasConsumedA = true;
            }

            if (myState.isJumping)
            {
                // Example: at 60 frames per second jumpT grows by (1/60)/jumpTime_c each frame,
                // and a reversed hop subtracts the same amount.
                jumpT += (myState.isJumpReversed ? -1 : 1) * time.Time.deltaTime / jumpTime_c;
                jumpT = Mathf.Clamp01(jumpT);
                transform.position = LerpJumpPosition(jumpT, myState.currSpace, myState.targetSpace);

                // The queued turn starts only once the animation reports the oven airborne, and it
                // runs just once because targetFaceDir is cleared.
                if (myState.targetFaceDir.HasValue && myState.isAnimInAir)
                {
                    // Up maps to identity because rotateMe's default facing is world forward (+z),
                    // which is grid up.
                    var lerpTo = myState.targetFaceDir.Value == FaceDir.Left ? Quaternion.FromToRotation(Vector3.forward, Vector3.left) :
                        myState.targetFaceDir.Value == FaceDir.Right ? Quaternion.FromToRotation(Vector3.forward, Vector3.right) : 
                        myState.targetFaceDir.Value == FaceDir.Down ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;
                    StartCoroutine(Coroutines.LerpRotation(rotateMe.transform, lerpTo, true, 0.4f, true, CoroutineLerps.QuadraticReverse));
                    myState.faceDir = myState.targetFaceDir.Value;
                    myState.targetFaceDir = null;
                }
            }
        }

        /// <summary>
        /// t is stretched about 0.5 by a factor of 1.5 and clamped, so the oven holds its start
        /// space for jumpT below 1/6 and its target above 5/6; height follows 4t(1−t), peaking at 1
        /// when t is 0.5. Example: jumpT 0.25 gives t 0.125 and height 0.4375. Grid y becomes world
        /// z.
        /// </summary>
        public static Vector3 LerpJumpPosition(float t, Vector3 currSpacePos, Vector3 targetSpacePos)
        {
            t = Mathf.Clamp01((t - 0.5f) * 1.5f + 0.5f);
            Vector3 lerpRet = Vector3.Lerp(currSpacePos, targetSpacePos, t);
            float yPos = 4 * t - 4 * t * t;
            return new Vector3(lerpRet.x, yPos, lerpRet.y);
        }

        public void Alert(IObservable observee, string additionalInfo)
        {
            // Events from any other observable are ignored.
            if (!observee.Equals(animatorAlerter))
                return;

            if (additionalInfo == "In air")
            {
                // A reversed hop does not enter the airborne state again.
                myState.isAnimInAir = !myState.isJumpReversed;
            }
            else if (additionalInfo == "Landed")
            {
                // On a reversed hop isAnimInAir stays true, so neither the extinguish nor the
                // landing sound happens.
                myState.isAnimInAir = myState.isJumpReversed;
                if (!myState.isAnimInAir)
                    myController.Extinguish(myState.targetSpace);
                // Don't play landing sounds on jump interruption
                if(!myState.isAnimInAir)
                    sfxJumpEnd.Play(0f);
            }
            else if (additionalInfo == "Jump end")
            {
                myState.isJumping = false;
                myState.isJumpInterrupted = false;
                myState.isJumpReversed = false;
                Vector2 oldPos = myState.currSpace;
                // currSpace moves only if the hop fully reached its target; a reversed hop that
                // returned to 0 leaves the player in place, and LandOn receives both the resulting
                // space and the previous one.
                if (jumpT >= 1)
                    myState.currSpace = myState.targetSpace;
                myState.isJumping = false;
                jumpT = 0.0f;
                myController.LandOn(playerProfile, myState.currSpace, oldPos);
            }
            else if (additionalInfo == "Attack fire")
            {
                // No fireball is spawned when the controller reports an enemy on the space
                // directly ahead; the attack still ends on "Attack end".
                if (myController.IsImmediateCakeClear(playerIndex, myState.faceDir, myState.currSpace) == QueasyBakeAltController.CakeClearReturn.EnemyOnIt)
                    return;
                var fireballGo = ResourceLoader.Instantiate("Minigame/QueasyBake_alt/Fireball");
                // The fireball starts one unit ahead of rotateMe along its facing and takes on its
                // rotation.
                fireballGo.transform.position = rotateMe.transform.position + rotateMe.transform.forward;
                fireballGo.transform.rotation = rotateMe.transform.rotation;
                fireballGo.GetComponent<QueasyBakeAltFireball>().Initialize(playerProfile);
            }
            else if(additionalInfo == "Attack end")
            {
                // Clearing this lets Update fire again on a fresh A press and lets SendDirInput
                // accept moves.
                myState.isShooting = false;
            }
        }
    }
}
