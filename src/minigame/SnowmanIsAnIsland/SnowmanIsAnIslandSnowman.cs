/*
 * Builds a snowman by stacking the snowballs that collide with it. Each stacked ball is animated
 * along a path. Once three or more balls are stacked and no animation is running, the stack is
 * scored, dressed with accessories and flown away. HandleCollisionEnter compares the incoming
 * ball's mass against the stacked balls from the top down. Lighter balls are queued to be crushed,
 * and the first ball at least as heavy starts RunToppingAnimation. Each animation's final callback
 * lowers the shared ballsStillAnimating counter and calls CheckForCompleteSnowman, which only
 * proceeds when that counter is zero and the completion flag is set. Background variants skip all
 * of this in Start: they either keep their preset balls with random accessories or remove
 * themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


using audio;
using core;
using static core.Callbacks;
using shared;
using shared.move;



using Void = core.Callbacks.Void;
namespace minigame.SnowmanIsAnIsland
{
    public class SnowmanIsAnIslandSnowman : CollisionBehaviour
    {
        /// <summary>
        /// Set true by Initialize. Cleared once this snowman has claimed a combine or holds three
        /// balls, so later contacts return early.
        /// </summary>
        private bool isAcceptingCollisions;
        private bool shouldAnimateOutOnceReady;
        /// <summary>
        /// Counts RunToppingAnimation paths in flight, while heightOfSnowballsAnimating sums those
        /// balls' heights so the next arc can be raised above them.
        /// </summary>
        private int ballsStillAnimating;
        private float heightOfSnowballsAnimating;
        
        [SerializeField, Tooltip("Some snowfriends might exist in the background. If this is one of them, set this to a value on (0, 1] for odds of inclusion.")]
        private float ifBackgroundOdds;
        [SerializeField]
        private Transform groundCenter;
        [SerializeField, Tooltip("If using as a background object, supply the snowballs from bottom to top here. Otherwise, leave empty.")]
        private List<SnowmanIsAnIslandSnowball> snowballs = new List<SnowmanIsAnIslandSnowball>();

        public int NumBalls { get { return this.snowballs.Count; } }
        public SnowmanIsAnIslandSnowball TopSnowball { get { return this.snowballs.Last(); } }
        /// <summary>
        /// While this is null or empty, AddAccessories returns without adding anything.
        /// </summary>
        public static SnowmanIsAnIslandSnowmanAccessoryList SnowmanAccessories_s { get; set; }
        public Transform GroundCenter { get { return this.groundCenter; } }

        public void Start()
        {
            // Odds of zero or less mark a regular snowman and skip this block. With odds of 0.3, a
            // roll of 0.25 keeps the background snowman and a roll of 0.5 removes its whole
            // GameObject.
            if (ifBackgroundOdds > 0f)
            {
                bool isBackgroundSnowman = core.Random.Range(0.0, 1.0) < ifBackgroundOdds;
                if (isBackgroundSnowman)
                {
                    Color primaryColor = ColorExtensions.GetROYGBVPastel(-1);
                    // The secondary colour is the primary scaled to 70%. Up to 10 accessories can
                    // be placed, parented under snowballs[1] or snowballs[2].
                    AddAccessories(10, primaryColor, (Color)((Color32)primaryColor).MultiplyBy(0.7f));

                    // Only the snowball components are removed, with their visuals' rotations
                    // reset, so the balls stay as static scenery.
                    for (int i = 0; i < this.snowballs.Count; i++)
                    {
                        this.snowballs[i].Visual.rotation = Quaternion.identity;
                        Destroy(this.snowballs[i]);
                    }
                    
                    // When this is a background object, we don't want to destroy it since it still is part of the design.
                    Destroy(this);
                }
                else
                {
                    // We want to remove all background islands that aren't going to exist to save performance.
                    Destroy(this.gameObject);
                }
            }

            // Since other environment setups might have multiple isalnds, make sure every GameObject has a unique name.
            this.gameObject.name += this.gameObject.GetInstanceID();
        }

        /// <summary>
        /// Registers the first ball and enables collisions; until this is called,
        /// HandleCollisionEnter ignores every contact.
        /// </summary>
        public void Initialize(SnowmanIsAnIslandSnowball controller)
        {
            this.snowballs.Add(controller);
            this.isAcceptingCollisions = true;
        }
        public void LateUpdate()
        {
            // Walks in reverse so RemoveAt does not skip entries. Unity objects that have been
            // destroyed compare equal to null, so crushed or flown-away balls drop out here.
            for (int i = this.snowballs.Count - 1; i >= 0; i--)
            {
                if (this.snowballs[i] == null)
                {
                    this.snowballs.RemoveAt(i);
                }
            }
        }

        protected override void HandleCollisionEnter(GameObject other)
        {
            // The colliding object is expected to carry both a snowman and a snowball component.
            SnowmanIsAnIslandSnowman otherSnowman = other.gameObject.GetComponentOrThrow<SnowmanIsAnIslandSnowman>();

            // We don't want to allow combining when either side has accepted it, to prevent duplicate accepts.
            if (!this.isAcceptingCollisions || !otherSnowman.isAcceptingCollisions)
            {
                return;
            }
            
            SnowmanIsAnIslandSnowball incomingSnowball = other.gameObject.GetComponentOrThrow<SnowmanIsAnIslandSnowball>();

            List<SnowmanIsAnIslandSnowball> snowballsToCrush = new List<SnowmanIsAnIslandSnowball>();
            // We can only accept collisions straight on. Therefore, we'll break things off that are
            // Remove the ball when it's thrown. We need to break off balls that are mounted to this too.
            this.transform.rotation = Quaternion.Euler(0f, this.transform.rotation.eulerAngles.y, 0f);
            // Works from the top down. For a stack with masses [5, 3, 2] and an incoming mass of
            // 4: indices 2 and 1 are removed and queued to be crushed. Index 0 (5 ≥ 4) is where
            // the incoming ball lands. The base (i == 0) is removed from the list but never queued
            // to be crushed.
            for (int i = this.snowballs.Count - 1; i >= 0; i--)
            {
                if (incomingSnowball.CurrentMass > this.snowballs[i].CurrentMass)
                {
                    if (i > 0)
                    {
                        snowballsToCrush.Add(this.snowballs[i]);
                    }
                    this.snowballs.RemoveAt(i);
                }
                else
                {
                    if (this.snowballs[i].IsHeld)
                    {
                        this.snowballs[i].Detach(true);
                    }

                    // If multiple balls are grabbed, this can happen in multiple frames - don't start multiple animations.
                    if (!otherSnowman.isAcceptingCollisions)
                    {
                        break;
                    }

                    otherSnowman.isAcceptingCollisions = false;

                    // A held incoming ball jumps onto this stack at index i. Otherwise, ball i
                    // jumps onto the incoming ball, also crushing every ball of the other snowman.
                    if (incomingSnowball.IsHeld)
                    {
                        Transform incomingHardest = incomingSnowball.transform;
                        incomingSnowball.Detach(false);
                        // After the removals, the end of the list is directly above index i.
                        this.snowballs.Add(incomingSnowball);
                        // Balls 0 through i set the landing height; the removed balls are crushed
                        // on the way down.
                        this.RunToppingAnimation(incomingHardest, incomingHardest.GetChild(0),
                            this.snowballs[i].transform,
                            this.snowballs.GetRange(0, i + 1).ToArray(),
                            snowballsToCrush.ToArray());
                    }
                    else
                    {
                        // If we ran into the player's snowman, break off this parent.
                        snowballsToCrush.AddRange(otherSnowman.snowballs);
                        int iCurr = i;
                        // Roll particles are paused for the jump and restored in the completion
                        // callback, which first checks that this component still exists.
                        this.snowballs[i].SetRollParticleState(false);
                        this.RunToppingAnimation(this.snowballs[i].transform,
                            this.snowballs[i].transform.GetChild(0),
                            incomingSnowball.transform,
                            new SnowmanIsAnIslandSnowball[0],
                            snowballsToCrush.ToArray(),
                            () =>
                            {
                                if (this != null)
                                {
                                    this.snowballs[iCurr].SetRollParticleState(true);
                                }
                            });
                    }
                    break;
                }
            }

            // When every stacked ball was lighter, this snowman is emptied and loses its collider
            // and this component.
            if (this.snowballs.Count == 0)
            {
                Destroy(this.GetComponent<Collider>());
                Destroy(this);
            }
            else if (snowballs.Count >= 3)
            {
                this.isAcceptingCollisions = false;
                this.shouldAnimateOutOnceReady = true;
            }
        }
        protected override void HandleCollisionExit(GameObject other)
        {
        }

        /// <summary>
        /// Teleports the ball's root to its final position at once, and flies only its visual along
        /// waypoints with MoveToPoints. Each waypoint can have an arrival callback.
        /// </summary>
        private void RunToppingAnimation(Transform snowball, Transform snowballVisual, Transform targetSnowballTransform, SnowmanIsAnIslandSnowball[] snowballsToTop, SnowmanIsAnIslandSnowball[] snowballsToCrush, Void onComplete = null)
        {
            float snowmanHeightPeaked = 0f;
            float snowmanHeightPeakedLessUnstacked = 0f;
            for (int i = 0; i < snowballsToTop.Length; i++)
            {
                // Each ball adds 80% of its height, so stacked balls overlap. Balls with scale y 2
                // and 1.5 give 1.6 + 1.2 = 2.8.
                snowmanHeightPeaked += snowballsToTop[i].transform.localScale.y * 0.8f;
            }
            for (int i = 0; i < snowballsToCrush.Length; i++)
            {
                snowmanHeightPeakedLessUnstacked += snowballsToCrush[i].transform.localScale.y;
            }
            // These are half of each transform's local z axis in world space; their difference
            // shifts the landing point.
            Vector3 parentBaseDeltaPrepeak = snowball.TransformVector(Vector3.one.MultiplyBy(0f, 0f, 0.5f));
            Vector3 parentBaseDeltaPostpeak = targetSnowballTransform.TransformVector(Vector3.one.MultiplyBy(0f, 0f, 0.5f));

            Vector3 finalSnowballLocation = new Vector3(targetSnowballTransform.position.x, snowmanHeightPeaked, targetSnowballTransform.position.z) + parentBaseDeltaPostpeak - parentBaseDeltaPrepeak;
            // The visual rests half a unit up and forward, in the ball's local space, from its
            // root.
            Vector3 visualFinalSnowballLocation = finalSnowballLocation + snowball.TransformVector(new Vector3(0f, 0.5f, 0.5f));
            Vector3 visualBeginSnowballLocation = snowballVisual.transform.position;

            // Moving the root drags the child visual with it, so the visual's world position is
            // restored and the path starts where the ball was.
            snowball.transform.position = finalSnowballLocation;
            snowballVisual.transform.position = visualBeginSnowballLocation;

            SnowmanIsAnIslandSnowball currentSnowball = snowball.GetComponent<SnowmanIsAnIslandSnowball>();
            float currentSnowballHeight = snowball.localScale.y;
            float delta = snowballsToCrush.Sum(s => s.transform.localScale.y) * 0.5f;
            // The arc rises by the ball's height, plus half the crushed heights, plus 1.2 times
            // the heights of balls already in flight.
            float totalHeightAddedToCurrentSnowball = snowball.localScale.y + delta + heightOfSnowballsAnimating * 1.2f;
            heightOfSnowballsAnimating += currentSnowballHeight;
            // The arc's waypoints are: straight up to half the jump height; 40% across at 80% of
            // the height; then above the landing point at full height.
            Vector3 visualDeltaJumpSquare = visualFinalSnowballLocation - visualBeginSnowballLocation + Vector3.up * totalHeightAddedToCurrentSnowball;
            Vector3 visualDelta = new Vector3(visualBeginSnowballLocation.x, visualBeginSnowballLocation.y + visualDeltaJumpSquare.y * 0.5f, visualBeginSnowballLocation.z);
            Vector3 visualMiddle = new Vector3(visualBeginSnowballLocation.x + visualDeltaJumpSquare.x * 0.4f, visualBeginSnowballLocation.y + visualDeltaJumpSquare.y * 0.8f, visualBeginSnowballLocation.z + visualDeltaJumpSquare.z * 0.4f);
            Vector3 visualMiddle2 = visualBeginSnowballLocation + visualDeltaJumpSquare;
            List<Vector3> pointName = new List<Vector3>()
            {
                visualDelta,
                visualMiddle,
                visualMiddle2
            };
            // Three null callbacks line onArrives up with the three arc waypoints.
            List<Void> onArrives = new List<Void>(new Void[3]);

            // Adds one crush waypoint per removed ball, each above the landing point by the
            // heights of the lower-index crushed balls. With crushed heights [1, 0.5]: i = 1 sits
            // at 1.0 and i = 0 at 0. OnCrush runs when that waypoint is reached.
            for (int i = snowballsToCrush.Length - 1; i >= 0; i--)
            {
                snowmanHeightPeakedLessUnstacked -= snowballsToCrush[i].transform.localScale.y;
                Vector3 pointSquash = visualFinalSnowballLocation.AddTo(0f, snowmanHeightPeakedLessUnstacked, 0f);
                pointName.Add(pointSquash);
                int iCurr = i;
                onArrives.Add(() =>
                {
                    snowballsToCrush[iCurr].OnCrush(currentSnowball);
                });
            }

            ballsStillAnimating++;

            pointName.Add(visualFinalSnowballLocation);
            // On the final arrival: place the ball, release its counter and height, check for
            // completion, then run the caller's callback.
            onArrives.Add(() =>
            {
                currentSnowball.OnPlace();
                this.ballsStillAnimating--;
                this.heightOfSnowballsAnimating -= currentSnowballHeight;
                if (this != null)
                {
                    this.CheckForCompleteSnowman();
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            });
            
            List<float> speeds = new List<float>() 
                {60f,30f,8f,60f};

            MoveToPoints move = MoveToPoints.AddTo(snowballVisual.gameObject, pointName, speeds, onArrives);
            move.EnableMovement();
        }
        /// <summary>
        /// Runs after every placement, but only continues once the flag is set and nothing is
        /// mid-flight. Clearing the flag makes it score at most once.
        /// </summary>
        private void CheckForCompleteSnowman()
        {
            if (!this.shouldAnimateOutOnceReady || this.ballsStillAnimating > 0)
            {
                return;
            }
            

            int snowmanScore = ScoreSnowman(this.snowballs[0], this.snowballs[1], this.snowballs[2]);
            this.snowballs[2].Score(snowmanScore);

            // Accessories take the top ball's controlling player's colours, and the score is also
            // the accessory count.
            this.AddAccessories(snowmanScore, this.snowballs[2].ControllingPlayer.GetPrimaryColor(), this.snowballs[2].ControllingPlayer.GetSecondaryColor());

            StartCoroutine(this.AnimateSnowman());
            this.shouldAnimateOutOnceReady = false;
            this.snowballs[0].SetRollParticleState(false);
        }
        /// <summary>
        /// The score is the bottom mass factor times a proportion factor, rounded up. The mass
        /// factor is (mass − 1.5) / 2.5, capped at 10. The proportion ratios compare (scale − 1) of
        /// middle to bottom and of top to middle. Each ratio costs 0 inside (0.70, 0.85), then
        /// 0.15, 0.30, 0.40 or 0.49 as it strays further. For example, a mass of 11.5 gives 4, and
        /// ratios of 0.8 and 0.6 give 1 − 0 − 0.15 = 0.85; 4 × 0.85 = 3.4, rounded up to 4.
        /// </summary>
        private static int ScoreSnowman(SnowmanIsAnIslandSnowball bottom, SnowmanIsAnIslandSnowball middle, SnowmanIsAnIslandSnowball top)
        {
            float bottomScalar = Mathf.Min(10f, (bottom.CurrentMass - 1.5f) / 2.5f);
            float middleScalar = Mathf.Max(0.01f, middle.transform.lossyScale.x - 1f) / Mathf.Max(0.01f, bottom.transform.lossyScale.x - 1f);
            float topScalar = Mathf.Max(0.01f, top.transform.lossyScale.x - 1f) / Mathf.Max(0.01f, middle.transform.lossyScale.x - 1f);
            float scaleScalar = Mathf.Max(
                0f, 
                1f - 
                    (0.70 < middleScalar && middleScalar < 0.85 ? 0f : 0.55 < middleScalar && middleScalar < 0.92 ? 0.15f : 0.45 < middleScalar && middleScalar < 0.95 ? 0.30f : 0.20 < middleScalar ? 0.40f : 0.490f) - 
                    (0.70 < topScalar    && topScalar    < 0.85 ? 0f : 0.55 < topScalar    && topScalar    < 0.92 ? 0.15f : 0.45 < topScalar    && topScalar    < 0.95 ? 0.30f : 0.20 < topScalar    ? 0.40f : 0.490f));
            return Mathf.CeilToInt(bottomScalar * scaleScalar);
        }
        /// <summary>
        /// Shuffles the shared static list in place, then takes at most snowmanScore entries.
        /// Entries of type Any can repeat; each other type is used at most once, and no entry is
        /// added twice.
        /// </summary>
        private void AddAccessories(int snowmanScore, Color primaryColor, Color secondaryColor)
        {
            if (SnowmanAccessories_s == null || SnowmanAccessories_s.Accessories == null || SnowmanAccessories_s.Accessories.Count == 0)
            {
                return;
            }

            SnowmanIsAnIslandSnowmanAccessory.AccessoryType types = 0;
            SnowmanAccessories_s.Accessories.Shuffle();

            List<SnowmanIsAnIslandSnowmanAccessory> neededAccessories = new List<SnowmanIsAnIslandSnowmanAccessory>();
            for (int i = 0; i < SnowmanAccessories_s.Accessories.Count; i++)
            {
                if (neededAccessories.Count >= snowmanScore)
                {
                    break;
                }
                SnowmanIsAnIslandSnowmanAccessory potentialAccessory = SnowmanAccessories_s.Accessories[i];
                if (potentialAccessory.Type == SnowmanIsAnIslandSnowmanAccessory.AccessoryType.Any ||
                    (types & potentialAccessory.Type) == 0)
                {
                    if (!neededAccessories.Contains(potentialAccessory))
                    {
                        neededAccessories.Add(potentialAccessory);
                        types |= potentialAccessory.Type;
                    }
                }
            }

            for (int i = 0; i < neededAccessories.Count; i++)
            {
                // Body accessories go on the middle ball's visual; all others go on the top ball's
                // visual.
                Transform parent = neededAccessories[i].IsBody ? this.snowballs[1].Visual : this.snowballs[2].Visual;
                GameObject createdObject = ResourceLoader.Instantiate(neededAccessories[i].ResourceFile, true, parent);
                // Using the inverse of the parent's world rotation as the local rotation leaves
                // the accessory aligned with the world.
                createdObject.transform.localRotation = Quaternion.Inverse(parent.rotation);
                if (neededAccessories[i].DoesNeedPlayerColor)
                {
                    createdObject.GetComponent<Renderer>().RecolorMainTexture(primaryColor, secondaryColor, false, true);
                }

                core.yaml.Vector3 rotationFudge = neededAccessories[i].RotationFudge;
                // A random per-axis Euler offset within ±RotationFudge.
                Vector3 fudge = core.Random.RangeVector(-1f * rotationFudge.ToVec3(), rotationFudge.ToVec3());
                createdObject.transform.localRotation = createdObject.transform.localRotation * Quaternion.Euler(fudge);
            }
        }

        /// <summary>
        /// After a short pause, the balls are reparented to this transform, keeping their world
        /// pose. The snowman then rises 25 units over 0.75 s and the balls are destroyed;
        /// LateUpdate then prunes them from the list.
        /// </summary>
        private IEnumerator AnimateSnowman()
        {
            yield return new WaitForSeconds(0.2f);
            for (int i = 0; i < this.snowballs.Count; i++)
            {
                this.snowballs[i].transform.SetParent(this.transform, true);
            }
            yield return this.StartCoroutine(this.transform.LerpPosition(
                this.transform.position + Vector3.up * 25f, true, 0.75f, false, CoroutineLerps.SmoothStep));
            for (int i = 0; i < this.snowballs.Count; i++)
            {
                Destroy(this.snowballs[i].gameObject);
            }
        }
    }
    [Serializable]
    public class SnowmanIsAnIslandSnowmanAccessory
    {
        [Flags]
        public enum AccessoryType
        {
            /// <summary>
            /// Any is a bit of its own, and AddAccessories lets it repeat.
            /// </summary>
            Any   = 1,
            Hat   = 2,
            ArmL  = 4,
            ArmR  = 8,
            Chest = 16
        }
        public string ResourceFile { get; private set; }
        public AccessoryType Type { get; private set; }
        public bool IsBody { get; private set; }
        public bool DoesNeedPlayerColor { get; private set; }
        public core.yaml.Vector3 RotationFudge { get; private set; }
    }
    [Serializable]
    public class SnowmanIsAnIslandSnowmanAccessoryList
    {
        public List<SnowmanIsAnIslandSnowmanAccessory> Accessories { get; private set; }
    }
}
