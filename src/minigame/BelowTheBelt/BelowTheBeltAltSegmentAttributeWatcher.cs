/*
 * Records which track segment a player last entered and the flag set that segment reports, so
 * other code can query it through HasAttribute. Collision callbacks arrive through a proxy:
 * entering a segment replaces the flags, and leaving that same segment clears them to None. The
 * class also keeps a list of everything currently touched and a running timer.
 */
using System.Collections.Generic;
using core;
using shared;
using UnityEngine;
using Time = time.Time;

namespace minigame.BelowTheBelt
{
    public class BelowTheBeltAltSegmentAttributeWatcher : MonoBehaviour, IHaveCollisionProxy
    {
        [System.Flags]
        public enum Attribute
        {
            None = 0,
            HasBalloons = 1,
            HasFallingBlocks = 2,
            HasMovingTowers = 4,
            GoForItRegion = 8,
            HasObstacles = 16,
            CheepCheep = 32
        }

        public bool HasAttribute(Attribute attr)
        {
            // True when any requested bit is set, so HasAttribute(HasBalloons | CheepCheep) passes
            // if either one is present.
            return (currentAttr & attr) != 0;
        }

        [HideInInspector]
        public List<GameObject> currentColliders = new List<GameObject>();
        public float timer { get; set; }
        public BelowTheBeltTrackSegment mostRecentSegment { get; private set; }
        public Vector3 mostRecentSegmentPos
        {
            get
            {
                return mostRecentSegment == null ?
                    Vector3.zero :
                    mostRecentSegment.GetComponent<Collider>().bounds.center;
            }
        }

        private Attribute currentAttr;

        public void HandleCollisionEnter(GameObject other, string args)
        {
            var currentSegment = other.GetComponent<BelowTheBeltTrackSegment>();
            if(currentSegment != null)
            {
                // Flags are replaced, not merged, so with two overlapping segments the one entered
                // later wins.
                currentAttr = currentSegment.GetAttributes();
                mostRecentSegment = currentSegment;
            }
            currentColliders.Add(other);
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
            currentColliders.Remove(other);
            if (other == null)
            {
                return;
            }

            var exitedSegment = other.GetComponent<BelowTheBeltTrackSegment>();
            // Leaving an older segment after entering a newer one keeps the newer flags. Leaving
            // the newer one first clears them, even while the player is still inside the older
            // one.
            if(mostRecentSegment != null && mostRecentSegment.Equals(exitedSegment))
            {
                mostRecentSegment = null;
                currentAttr = Attribute.None;
            }
        }

        public void Update()
        {
            timer += Time.deltaTime;
        }
    }
}
